namespace Fenberia.Data
{
    /// <summary>Named service regions, as callers compare them against a <see cref="ServiceRegion"/>.</summary>
    public static class ServiceRegions
    {
        public const ServiceRegion NCS = ServiceRegion.NCS;

        public const ServiceRegion BRILELIN = ServiceRegion.BRILELIN;
    }
}
