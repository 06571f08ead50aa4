/*
 * Decides what happens as browsers are created, closed and opened as popups. Popups are allowed to
 * open with a default window, and each one is passed to Native.GetLinkAndClose once it exists.
 * Every closing browser reports its window handle to FenberiaChromiumWebBrowser.Current.
 */
using CefSharp;

namespace ElneRex.CefHandlers
{
    public class CommonLifeSpanHandler : ILifeSpanHandler
    {
        /// <summary>
        /// Called after a new browser is created.
        /// </summary>
        /// <param name="browser">The browser.</param>
        public virtual void OnAfterCreated(IWebBrowser browserControl, IBrowser browser)
        {
            // Only popup browsers are forwarded; the main browser returns here untouched.
            if (!browser.IsPopup)
            {
                return;
            }

            Native.GetLinkAndClose(browser);
        }

        public virtual bool DoClose(IWebBrowser browserControl, IBrowser browser)
        {
            // False lets the default close sequence continue.
            return false;
        }

        /// <summary>
        /// Called just before a browser is destroyed.
        /// </summary>
        /// <param name="browser">The browser.</param>
        public virtual void OnBeforeClose(IWebBrowser browserControl, IBrowser browser)
        {
            FenberiaChromiumWebBrowser.Current.OnBrowserClosed(browser.GetHost().GetWindowHandle());
        }

        public virtual bool OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            newBrowser = null;
            // False with a null newBrowser lets the popup be created normally, which is how
            // OnAfterCreated gets to see it.
            return false;
        }
    }
}
