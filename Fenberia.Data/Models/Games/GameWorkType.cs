namespace Fenberia.Data.Models.Games
{
    /// <summary>What a game work does to its game.</summary>
    public enum GameWorkType
    {
        Update,
        Add,
        Install
    }
}
