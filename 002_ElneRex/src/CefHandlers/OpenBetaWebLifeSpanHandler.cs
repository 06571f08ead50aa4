/*
 * Stops the embedded browser from opening popup windows. An absolute http or https target is
 * handed to LauncherHelpers.LaunchUrl, and any other target is dropped.
 */
using System;
using CefSharp;
using CefSharp.WinForms;
using Newtonsoft.Json.Linq;

namespace ElneRex.CefHandlers
{
    public class OpenBetaWebLifeSpanHandler : CommonLifeSpanHandler
    {
        public OpenBetaWebLifeSpanHandler()
        {
        }

        public override bool OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl,
        string targetFrameName,
            WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures,
            IWindowInfo windowInfo,
            IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            newBrowser = null;
            if (IsWebUrl(targetUrl))
                LauncherHelpers.LaunchUrl(targetUrl);
            // Returning true cancels the popup in CefSharp, so no window opens on either path, and
            // newBrowser stays null.
            return true;
        }

        private static bool IsWebUrl(string url)
        {
            Uri uri;
            // A relative url, or any scheme other than http or https, fails this test.
            return Uri.TryCreate(url, UriKind.Absolute, out uri) &&
                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

    }
}
