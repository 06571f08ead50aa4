namespace Fenberia.Data
{
    /// <summary>The named service regions, as callers compare them against a <see cref="ServiceRegion"/>.</summary>
    public static class ServiceRegions
    {
        public static readonly ServiceRegion NCS = ServiceRegion.NCS;

        public static readonly ServiceRegion BRILELIN = ServiceRegion.BRILELIN;
    }
}
