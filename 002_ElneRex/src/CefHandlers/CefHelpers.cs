using System;
using System.Configuration;
using System.Web;

namespace ElneRex.CefHandlers
{
    /// <summary>
    /// Address checks of the main browser's request handler. The launcher's own links use its
    /// protocol (the LauncherProtocol setting, "launcher" when unset): launcher://href?url=…
    /// opens a page, launcher://external?url=… opens it outside, launcher://createusersuccess
    /// ends the sign-up. An external link of any scheme carries external=1 in its query.
    /// </summary>
    internal static class CefHelpers
    {
        private static string LauncherProtocol => ConfigurationManager.AppSettings["LauncherProtocol"] ?? "launcher";

        public static bool IsLauncherProtocolUrl(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && string.Equals(uri.Scheme, LauncherProtocol, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsCreateUserSuccessUrl(string url)
        {
            return IsLauncherProtocolUrl(url) && string.Equals(new Uri(url).Host, "createusersuccess", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsExternalLink(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                return false;
            }
            return IsLauncherProtocolUrl(url)
                ? string.Equals(uri.Host, "external", StringComparison.OrdinalIgnoreCase)
                : HttpUtility.ParseQueryString(uri.Query)["external"] == "1";
        }

        /// <summary>The page a launcher href names; false for any other address.</summary>
        public static bool TryExtractUrlFromLauncherHref(string url, out string innerUrl)
        {
            innerUrl = null;
            if (!IsLauncherProtocolUrl(url) || !string.Equals(new Uri(url).Host, "href", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            innerUrl = HttpUtility.ParseQueryString(new Uri(url).Query)["url"];
            return !string.IsNullOrEmpty(innerUrl);
        }

        /// <summary>The page a launcher link names in its url parameter; the address itself otherwise.</summary>
        public static string ExtractInnerUrl(string url)
        {
            if (IsLauncherProtocolUrl(url))
            {
                string innerUrl = HttpUtility.ParseQueryString(new Uri(url).Query)["url"];
                if (!string.IsNullOrEmpty(innerUrl))
                {
                    return innerUrl;
                }
            }
            return url;
        }
    }
}
