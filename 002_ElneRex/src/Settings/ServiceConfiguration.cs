using System.Configuration;
using Fenberia.Data;

namespace ElneRex.Settings
{
    /// <summary>
    /// Addresses of the service's pages that depend on where and by whom a game is served.
    /// </summary>
    public static class ServiceConfiguration
    {
        /// <summary>
        /// The install agreement of a game: the "EulaUrlFormat" setting with {0} region, {1} publisher
        /// and {2} game id filled in; empty when the setting is missing.
        /// </summary>
        public static string GetEULALink(ServiceRegion region, string publisher, string gameId)
        {
            return string.Format(ConfigurationManager.AppSettings["EulaUrlFormat"] ?? string.Empty, region, publisher, gameId);
        }
    }
}
