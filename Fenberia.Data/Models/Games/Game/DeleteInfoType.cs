namespace Fenberia.Data.Models.Games.Game
{
    /// <summary>Whether a path to delete names a file or a directory.</summary>
    public enum DeleteInfoType
    {
        File,
        Directory
    }
}
