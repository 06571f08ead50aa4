/*
 * Decides how CEF popups are handled. When the base handler does not take a popup, this code gives
 * it a default size, a position derived from WindowRect and an overlapped window style. It then
 * matches the popup's url against two regex lists, and popups that fail the inline list (for
 * unnamed targets) or hit the external list are handed to WindowOpener. The booleans it returns
 * come from integers read from resources, and WindowRect is read on every call, so it should be
 * set before popups arrive.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CefSharp;
using CefSharp.Structs;
using ElneRex.CefHandlers;

namespace Core
{
    /// <summary>
    /// Life span handler which centres popups over <see cref="WindowRect"/> and opens matching urls in a separate window.
    /// </summary>
    internal class PopupHandler : CommonLifeSpanHandler
    {
        /// <summary>
        /// Tested against the resolved url; a miss sends a popup with no target frame name out to
        /// WindowOpener.
        /// </summary>
        private readonly List<Regex> allowedUrlPatterns;
        /// <summary>
        /// A match sends the popup to WindowOpener even when it has a target frame name.
        /// </summary>
        private readonly List<Regex> externalUrlPatterns;

        /// <summary>
        /// Create a new lifespan handler with patterns for valid inline and new window urls.
        /// </summary>
        public PopupHandler()
        {
            // Patterns are built once here from embedded strings and shared by every later popup
            // check.
            allowedUrlPatterns = new List<Regex>
            {
                new Regex(EmbeddedStrings.ReadString(33664)),
                new Regex(EmbeddedStrings.ReadString(33741)),
                new Regex(EmbeddedStrings.ReadString(33828)),
                new Regex(EmbeddedStrings.ReadString(33909)),
                new Regex(EmbeddedStrings.ReadString(33994))
            };

            externalUrlPatterns = new List<Regex>
            {
                new Regex(EmbeddedStrings.ReadString(34043)),
                new Regex(EmbeddedStrings.ReadString(34148)),
                new Regex(EmbeddedStrings.ReadString(34255)),
                new Regex(EmbeddedStrings.ReadString(34324))
            };
        }

        /// <summary>
        /// Gets or sets the initial location for a new window.
        /// </summary>
        public Rect WindowRect { get; set; }

        /// <see cref="ILifeSpanHandler.OnBeforePopup"/>
        public override bool OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl,
            string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures,
            IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            // When the base handler takes the popup, its newBrowser output is kept and none of the
            // sizing or matching below runs.
            if (base.OnBeforePopup(browserControl, browser, frame, targetUrl, targetFrameName, targetDisposition,
                userGesture, popupFeatures, windowInfo, browserSettings, ref noJavascriptAccess, out newBrowser))
            {
                return ResourceReader.ReadInt32(9000) != 0;
            }

            newBrowser = null;

            Debug.WriteLine(Log.Category.Cef, string.Format(EmbeddedStrings.ReadString(33605), browser.Identifier, targetUrl));

            System.Drawing.Size popupSize = ThirdPartyPopupFeatures.DefaultPopupSize;
            windowInfo.Width = popupSize.Width;
            windowInfo.Height = popupSize.Height;
            // The position is the rect's origin plus a fraction of the rect's size, minus a
            // fraction of the popup's own size; all four divisors come from resources.
            windowInfo.X = WindowRect.X + WindowRect.Width / ResourceReader.ReadInt32(9004) - windowInfo.Width / ResourceReader.ReadInt32(9008);
            windowInfo.Y = WindowRect.Y + WindowRect.Height / ResourceReader.ReadInt32(9012) - windowInfo.Height / ResourceReader.ReadInt32(9016);
            windowInfo.Style = NativeWindowStyle.GetStyle(NativeWindowStyle.WindowStyles.WS_OVERLAPPEDWINDOW);

            // Wrapped urls are unwrapped first so the patterns test the address they lead to.
            string resolvedUrl = AutoUrl(targetUrl) ? ResolveAutoUrl(targetUrl) : targetUrl;

            // Because && binds tighter than ||, an external match opens the window whatever
            // targetFrameName is, while the allowed list only matters for unnamed targets.
            if (string.IsNullOrEmpty(targetFrameName) && !allowedUrlPatterns.Any(d => d.IsMatch(resolvedUrl)) ||
                externalUrlPatterns.Any(d => d.IsMatch(resolvedUrl)))
            {
                // For plain urls, a reference url found in the url is preferred; wrapped urls are
                // passed on in their original wrapped form.
                WindowOpener.OpenWindow(!AutoUrl(targetUrl) && ReturnUrlReader.TryGetReferenceUrl(resolvedUrl, out string url) ? url : targetUrl);

                return ResourceReader.ReadInt32(9020) != 0;
            }

            return ResourceReader.ReadInt32(9024) != 0;
        }

        /// <summary>
        /// An auto url wraps the address it leads to in its url parameter.
        /// </summary>
        private static bool AutoUrl(string url)
        {
            // A url counts as wrapped exactly when extraction changes it, so an unchanged result
            // means there is no inner url.
            return ResolveAutoUrl(url) != url;
        }

        private static string ResolveAutoUrl(string url)
        {
            return CefHelpers.ExtractInnerUrl(url);
        }
    }
}
