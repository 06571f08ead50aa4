using System;
using System.Globalization;
using CefSharp;

namespace ElneRex.CefHandlers
{
    /// <summary>
    /// Launcher-side calls of the browser handlers.
    /// </summary>
    internal static class Native
    {
        /// <summary>
        /// Popups are not kept open: a web address the popup was opened for goes to the system
        /// browser and the popup is closed.
        /// </summary>
        public static void GetLinkAndClose(IBrowser browser)
        {
            var url = browser.MainFrame.Url;
            browser.GetHost().CloseBrowser(true);
            LauncherHelpers.LaunchUrl(url);
        }

        /// <summary>
        /// The UI language the launcher set for the process, or null when it set none.
        /// </summary>
        public static CultureInfo GetLauncherLanguage()
        {
            return CultureInfo.DefaultThreadCurrentUICulture;
        }
    }
}
