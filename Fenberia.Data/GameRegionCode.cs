namespace Fenberia.Data
{
    /// <summary>The game region a player picks for a game; saved per game as its code.</summary>
    public enum GameRegionCode
    {
        None
    }
}
