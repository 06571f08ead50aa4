namespace Fenberia.Data.Enums
{
    /// <summary>Where a game is published.</summary>
    public enum PublishContinent
    {
        None,
        Global,
        Japan,
        International,
        Other
    }
}
