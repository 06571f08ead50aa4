using System;

namespace ElneRex.CefHandlers
{
    /// <summary>
    /// The launcher's browser windows; reports each one that closes.
    /// </summary>
    internal sealed class FenberiaChromiumWebBrowser
    {
        public static FenberiaChromiumWebBrowser Current { get; } = new FenberiaChromiumWebBrowser();

        public event EventHandler<IntPtr> BrowserClosed;

        public void OnBrowserClosed(IntPtr windowHandle)
        {
            BrowserClosed?.Invoke(this, windowHandle);
        }
    }
}
