/*
 * Static, process-wide state that decides how an embedded browser treats URLs: whether a host
 * opens externally, whether a URL is a home-menu page, how SSO login URLs are built and
 * recognized, and when the SSO session counts as expired. The static constructor creates empty
 * lists. UpdateBlackAndWhiteList and SetSsoDomainList must fill them before the checks give
 * anything but their defaults. Home-menu URLs are loaded on the first IsInnerHomeMenu call and
 * cached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using Fenberia.Data;
using Fenberia.Data.AppLanguages;

namespace ElneRex.CefHandlers
{
    public class WebContentManager
    {
        #region White&BlackList
        private static readonly IList<Regex> whiteList;
        private static readonly IList<Regex> blackList;
        static WebContentManager()
        {
            // Used with AddSeconds, so the session window is 100000 seconds, about 27.8 hours.
            pingTimeout = 100000;
            ssoTimeOut = DateTime.Now;
            var list = new List<Regex>();
            // This is the only pattern IsSsoUrl tests against.
            list.Add(new Regex(".*login.notion.so.*"));
            loginPostDataList = list;
            whiteList = new List<Regex>();
            blackList = new List<Regex>();
            ssoDomainList = new List<Regex>();
        }

        /// <summary>
        /// A null filter object or null list leaves that list empty. A pattern that fails to parse
        /// throws partway through and leaves the lists partly rebuilt.
        /// </summary>
        public static void UpdateBlackAndWhiteList(WebContentFilters webContentFilters)
        {
            whiteList.Clear();
            blackList.Clear();

            if (webContentFilters?.WhiteList != null)
                webContentFilters.WhiteList.ForEach(d => whiteList.Add(new Regex(d)));

            if (webContentFilters?.BlackList != null)
                webContentFilters.BlackList.ForEach(d => blackList.Add(new Regex(d)));
        }

        /// <summary>
        /// A whitelisted host that is not blacklisted returns false and stays in the app. A host on
        /// both lists returns the global setting. A host on neither list returns true, including
        /// when only the blacklist has entries.
        /// </summary>
        public static bool IsExternalBrowsing(string uri)
        {
            if ((whiteList == null || whiteList.Count == 0) && (blackList == null || blackList.Count == 0))
                return FenberiaLibrary.IsExternalBrowserEnabled;

            string host = uri.Split('/')[2];
            if (whiteList != null && whiteList.Any(d => d.IsMatch(host)))
            {
                if (blackList != null && blackList.Any(d => d.IsMatch(host)))
                    return FenberiaLibrary.IsExternalBrowserEnabled;
                return false;
            }
            return true;
        }
        #endregion

        #region Inner Home Menu
        private static IList<string> homeMenuUris;

        public static bool IsInnerHomeMenu(string uri)
        {
            if (homeMenuUris == null)
            {
                // Blocks on Result. Whatever is found, even nothing, is cached for the life of the
                // process.
                Task<IList<GameGroup>> gameGroups = GameGroupManager.FindGameGroups(Path.GetDirectoryName(GlobalsW.FileXmlGameList), NodeType.Game, MembershipCache.Instance.Service);
                // Only each game's first menu item is considered, and it is kept only when flagged
                // as a home web menu.
                List<MenuItem> menus = gameGroups?.Result?
                    .SelectMany(g => g?.Games?.Select(d => d?.MenuItems?.FirstOrDefault()).ToList().FindAll(d => d != null && d.IsHomeWebMenu) ?? Enumerable.Empty<MenuItem>())
                    .ToList();

                homeMenuUris = new List<string>();
                menus?.ForEach(d => homeMenuUris.Add(d.Url));
            }

            // Requires an exact string match before UriHelper makes the final decision.
            if (homeMenuUris.Any(d => uri == d))
                return UriHelper.IsInnerWebMenu(uri);

            return false;
        }
        #endregion

        #region SignOn

        private static readonly IList<Regex> ssoDomainList;
        private static readonly List<Regex> loginPostDataList;

        /// <summary>
        /// Appends without clearing, so repeated calls add to the patterns already stored.
        /// </summary>
        public static void SetSsoDomainList(List<string> domains)
        {
            domains?.ForEach(d => ssoDomainList.Add(new Regex(d)));
        }

        public static bool TryGetSsoUri(string uri, out string ssoUri)
        {
            ssoUri = string.Empty;
            if (NCString.IsNullOrEmpty(uri) == false)
            {
                // Empty input skips the call, so ssoUri stays empty and the method returns false.
                ssoUri = gfn.URI_NC_SIGN_IN(UriHelper.ComposeUriStringToBrowse(MembershipCache.Instance.Service, uri));
            }

            return NCString.IsNullOrEmpty(ssoUri) == false;
        }

        public static bool GetIsSsoAvailable(string uriString)
        {
            if (NCString.IsNullOrEmpty(uriString))
            {
                return false;
            }

            if (Uri.TryCreate(uriString, UriKind.Absolute, out Uri uri) == false)
            {
                return false;
            }

            if (NCString.IsNullOrEmpty(uri.Authority))
            {
                return false;
            }

            // Authority includes a non-default port, so patterns see "a.com:8080" rather than just
            // "a.com".
            return ssoDomainList.Any(d => d.IsMatch(uri.Authority));
        }

        public static string MakeSsoUrl(string authnToken, string loginWeb, string returnUrl)
        {
            if (NCString.IsNullOrEmpty(authnToken) || NCString.IsNullOrEmpty(loginWeb) || NCString.IsNullOrEmpty(returnUrl))
            {
                return null;
            }

            string separator = "?";
            string[] body = { loginWeb, separator, @"appToken", @"=", authnToken, @"&", @"returnUrl", @"=", HttpUtility.UrlEncode(returnUrl), @"&", @"locale", @"=", StringLanguage.CurrentLanguage?.ToString() };
            return string.Concat(body);
        }

        public static bool IsSsoUrl(string url)
        {
            return loginPostDataList.Any(d => d.IsMatch(url));
        }

        public static string ExtractReturnUrl(string sourceUrl)
        {
            string parameter = sourceUrl.Replace('?', '&');

            // 'returnUrl=...' 에서 'returnUrl' 이라는 self 와 
            // '...' 라는 value 를 가져오도록 한다.
            return parameter.Split(new[] { '&' })
                .Select(d =>
                {
                    return new
                    {
                        Key = d,
                        Values = d.Split(new char[] { '=' })
                    };
                })
                .Where(d => d.Values.First().Equals(@"returnUrl"))
                .Select(d => new
                {
                    d.Key,
                    Last = d.Values.Last()
                })
                .Select(d => d.Last)
                .FirstOrDefault() ?? String.Empty;
        }
        #endregion SignOn

        #region SessionExpired
        private static DateTime ssoTimeOut;
        private static readonly double pingTimeout;

        public static bool GetIsSessionExpired()
        {
            // Until RefreshSsoExpireTime runs, the deadline is the type's initialization time, so
            // this reports expired as soon as any time has passed.
            return DateTime.Now > ssoTimeOut;
        }

        public static void RefreshSsoExpireTime()
        {
            // Each call restarts the full window from the current local time.
            ssoTimeOut = DateTime.Now.AddSeconds(pingTimeout);
        }

        #endregion
    }
}
