using System.Collections.Generic;
using System.Threading.Tasks;
using Fenberia.Data;
using Formula.Services.ThirdPartySignIn;

namespace ElneRex
{
    /// <summary>
    /// The service the launcher runs against: its region, its network (the ServiceNetwork start
    /// option unless set otherwise) and the addresses of its pages by key.
    /// </summary>
    public class ServiceInfo
    {
        public ServiceRegion Region { get; set; }

        public ServiceRegionType RegionType => Region?.Type ?? ServiceRegionType.Default;

        public ServiceNetworks NetType { get; set; }

        public IDictionary<string, string> Urls { get; } = new Dictionary<string, string>();

        /// <summary>The page's address (null when the key is unknown), signed on when asked.</summary>
        public Task<string> GetUrlAsync(string key, bool withSso)
        {
            Urls.TryGetValue(key ?? string.Empty, out string url);
            return url == null ? Task.FromResult<string>(null) : ThirdPartySignInUrlFactory.GetGgsIndexUrl(url, withSso);
        }
    }

    public static class ServiceInfoProvider
    {
        public static ServiceInfo ServiceInfo { get; set; } = new ServiceInfo { NetType = AppArgs.Instance?.ServiceNetwork ?? ServiceNetworks.UNKNOWN };
    }
}
