using System;
using System.Web;

namespace Core
{
    /// <summary>
    /// Reads the size hints a popup address carries in its query.
    /// </summary>
    internal sealed class SizeSourceUrlFinder
    {
        /// <summary>
        /// The first query value that is itself an absolute web address, or null.
        /// </summary>
        internal static string GetSizeSourceUrl(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri)) return null;

            var query = HttpUtility.ParseQueryString(uri.Query);
            foreach (string key in query.AllKeys)
            {
                var value = query[key];
                if (Uri.TryCreate(value, UriKind.Absolute, out var source) && (source.Scheme == Uri.UriSchemeHttp || source.Scheme == Uri.UriSchemeHttps))
                    return value;
            }
            return null;
        }
    }
}
