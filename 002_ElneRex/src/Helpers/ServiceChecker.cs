using System;
using System.Configuration;
using Fenberia.Data;

namespace ElneRex
{
    /// <summary>
    /// Checks used by the launcher's service calls: which games are listed, whether two addresses share a host, and
    /// the game address the platform calls go to (the GameUrl setting).
    /// </summary>
    public static class ServiceChecker
    {
        /// <summary>A game is listed while its service is enabled.</summary>
        public static bool GetGameListFilter(Game game)
        {
            return game != null && game.ServiceEnable;
        }

        /// <summary>True when both are absolute addresses on the same host (case ignored).</summary>
        public static bool EqualsHost(string first, string second)
        {
            return Uri.TryCreate(first, UriKind.Absolute, out Uri a) && Uri.TryCreate(second, UriKind.Absolute, out Uri b)
                && string.Equals(a.Host, b.Host, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The GameUrl setting; empty when it is not set.</summary>
        public static string GetGameUrl()
        {
            return ConfigurationManager.AppSettings["GameUrl"] ?? string.Empty;
        }
    }
}
