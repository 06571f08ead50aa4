using System;
using System.Diagnostics;

namespace ElneRex.CefHandlers
{
    internal static class LauncherHelpers
    {
        /// <summary>
        /// Opens a web address in the system browser; anything else is ignored.
        /// </summary>
        public static void LaunchUrl(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
            {
                return;
            }

            Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
        }

        /// <summary>
        /// A page link that asks the launcher to start the game (its path names gamelaunch).
        /// </summary>
        public static bool IsGamelaunchRequestUrl(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.AbsolutePath.IndexOf("gamelaunch", StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
