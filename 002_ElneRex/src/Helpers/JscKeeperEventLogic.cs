using System.Threading.Tasks;
using ElneRex.CefHandlers;
using ElneRex.Services;

namespace ElneRex.Helpers
{
    /// <summary>
    /// The launcher's event pages: opened signed on for the session, outside the launcher.
    /// </summary>
    public static class JscKeeperEventLogic
    {
        public static async Task JscKeeperLoadUrl(string url)
        {
            LauncherHelpers.LaunchUrl(await QueryParameterProvider.Built(url, true) ?? url);
        }
    }
}
