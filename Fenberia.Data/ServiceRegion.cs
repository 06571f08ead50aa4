namespace Fenberia.Data
{
    /// <summary>The service region a game, game group or account belongs to.</summary>
    public enum ServiceRegion
    {
        None,
        NCS,
        BRILELIN
    }
}
