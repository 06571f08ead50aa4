/*
 * Life-span handler that overrides the browser-close callback with an empty body.
 */
using CefSharp;

namespace ElneRex.CefHandlers
{
    public class DialogLifeSpanHandler : CommonLifeSpanHandler
    {
        public override void OnBeforeClose(IWebBrowser browserControl, IBrowser browser)
        {
        }
    }
}
