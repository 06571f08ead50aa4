/*
 * Shares one Chromium browser control through a static field; it is null until some code assigns
 * it.
 */
namespace Core
{
    internal sealed class BrowserHolder
    {
        internal static CefSharp.WinForms.ChromiumWebBrowser Browser;
    }
}
