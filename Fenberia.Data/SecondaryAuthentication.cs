using System.Collections.Generic;
using System.Linq;

namespace Fenberia.Data
{
    /// <summary>The secondary-authentication services the launcher data offers.</summary>
    public class SecondaryAuthentication
    {
        public UriInfo Title { get; set; }

        public IList<AuthInfo> Services { get; set; } = new List<AuthInfo>();

        public UriInfo GetTitleInfo() => Title;

        /// <summary>One entry per service a dashboard shows; entries without data are skipped.</summary>
        public IEnumerable<AuthInfo> CreateDashboardServices() => (Services ?? new List<AuthInfo>()).Where(d => d != null);
    }
}
