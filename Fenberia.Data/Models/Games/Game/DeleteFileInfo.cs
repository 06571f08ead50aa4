namespace Fenberia.Data.Models.Games.Game
{
    /// <summary>A file or directory, relative to the game's install folder, that is deleted with the game.</summary>
    public class DeleteFileInfo
    {
        public DeleteInfoType DeleteInfoType { get; set; }

        public string DeleteInfoName { get; set; }
    }
}
