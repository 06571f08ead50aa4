using System;

namespace Fenberia.Data
{
    /// <summary>The service region the launcher is set up for; a region it does not know reads as <see cref="Default"/>.</summary>
    public enum ServiceRegionType
    {
        Default,
        Global,
        Korea,
        KR = Korea,
        KOR = Korea,
        Japan,
        Taiwan,
        TW = Taiwan,
        HongKong,
        NorthAmerica,
        Staging,
        Alpha,
        Beta
    }

    public static class ServiceRegionTypeExtensions
    {
        /// <summary>The region type named by a region setting (case ignored); <see cref="ServiceRegionType.Default"/> when it names none.</summary>
        public static ServiceRegionType ToServiceRegionType(this string region)
        {
            return Enum.TryParse(region, true, out ServiceRegionType type) && Enum.IsDefined(typeof(ServiceRegionType), type)
                ? type
                : ServiceRegionType.Default;
        }
    }
}
