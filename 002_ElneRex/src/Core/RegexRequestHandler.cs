using System.Collections.Generic;
using System.Linq;
using CefSharp;

namespace Core
{
    internal class RegexRequestHandler : ElneRex.CefHandlers.CommonRequestHandler
    {
        private readonly IList<System.Text.RegularExpressions.Regex> allowList;

        public RegexRequestHandler()
        {

        }

        public RegexRequestHandler(List<string> urlRegexes)
        {
            if (urlRegexes != null)
            {
                allowList = new List<System.Text.RegularExpressions.Regex>();
                urlRegexes.ForEach(o =>
                    allowList.Add(new System.Text.RegularExpressions.Regex(o)));
            }
        }

        public override bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame,
            IRequest request, bool userGesture, bool isRedirect)
        {
            if (HandleRetainSession(chromiumWebBrowser, browser, frame, request, userGesture, isRedirect))
                return false;

            // Any exemption from the two checks above returns before the allow list is consulted.
            if (doAllowAll(browser)) return false;

            //only main-frame navigations are checked against the allow list
            if (request.ResourceType == ResourceType.MainFrame)
            {
                if (!isAccepted(request.Url))
                {
                    HandleUnmatchedHost(request.Url);

                    // Returning true cancels the navigation; returning false lets it proceed.
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A redirect continues a navigation that was already let through, so the session it
        /// carries is kept.
        /// </summary>
        private bool HandleRetainSession(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame,
            IRequest request, bool userGesture, bool isRedirect)
        {
            return isRedirect;
        }

        /// <summary>
        /// Popups are left to the life span handler.
        /// </summary>
        private bool doAllowAll(IBrowser browser)
        {
            return browser.IsPopup;
        }

        /// <summary>
        /// An address outside the allow list opens in the system browser.
        /// </summary>
        private void HandleUnmatchedHost(string url)
        {
            ElneRex.CefHandlers.LauncherHelpers.LaunchUrl(url);
        }

        ///<summary>
        ///https://github.com/cefsharp/CefSharp/wiki/General-Usage#url-whitelisting is used.
        /// </summary>
        private bool isAccepted(string d)
        {
            // A null or empty address counts as allowed and is never blocked.
            if (string.IsNullOrEmpty(d)) return true;

            // Without a list, as with the parameterless constructor or a null argument, every
            // address is allowed.
            if (allowList == null) return true;

            // Only the part before the first '?' is tested, so a pattern cannot require or reject
            // a query string. An address with no '?' is tested whole.
            var mCurrUrl = d.Split('?')[0]; //the query part is not matched
            var mMatch = allowList.Any(o => o.IsMatch(mCurrUrl));

            if (mMatch) return true;

            return false;
        }
    }
}
