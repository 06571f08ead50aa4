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
    }
}
