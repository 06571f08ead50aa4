using System.Collections.Generic;
using Fenberia.Infrastructure;

namespace ElneRex.Helpers
{
    /// <summary>
    /// The launcher pages the main window opens in popup windows, as its analytics names them.
    /// </summary>
    public enum ReservedUrlKey
    {
        BffToonLogin,
        BffToonClose,
        BetaEvent
    }

    /// <summary>
    /// Analytics events of the main window, sent to the launcher's telemetry.
    /// </summary>
    public static class AnalyticsHelper
    {
        /// <summary>Sent whatever the analytics settings say when a popup page starts loading (or closes).</summary>
        public static void SendForcedDaParamWhenWebViewLoadStartIfWindowIsPopup(ReservedUrlKey key)
        {
            AppInsights.TrackEvent("WebViewPopup", new Dictionary<string, string> { ["ReservedUrlKey"] = key.ToString() });
        }
    }
}
