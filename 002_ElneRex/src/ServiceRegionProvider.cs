using Fenberia.Data;

namespace ElneRex
{
    /// <summary>
    /// What the launcher knows of the service region it runs for: the region's type and whether it talks to the test
    /// services.
    /// </summary>
    public static class ServiceRegionProvider
    {
        public static bool IsTestMode { get; set; }

        /// <summary>A region not given reads as <see cref="ServiceRegionType.Default"/>.</summary>
        public static ServiceRegionType GetServiceRegionType(ServiceRegion serviceRegion)
        {
            return serviceRegion == null ? ServiceRegionType.Default : serviceRegion.Type;
        }
    }
}
