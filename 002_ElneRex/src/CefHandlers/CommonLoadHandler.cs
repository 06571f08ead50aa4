/*
 * Injects optional override CSS into pages after they finish loading. The CSS comes from the
 * constructor or the OverrideCss property and is read at each main-frame load end, so changing the
 * property affects later loads. The other load callbacks do nothing.
 */
using System;
using System.Web;
using CefSharp;
using AldeNo;

namespace ElneRex.CefHandlers
{
    public class CommonLoadHandler : ILoadHandler
    {
        private string _overrideCss;

        public CommonLoadHandler()
        {

        }

        public CommonLoadHandler(string overrideCss)
        {
            _overrideCss = overrideCss;
        }

        public string OverrideCss
        {
            get { return _overrideCss; }
            set { _overrideCss = value; }
        }

        public virtual void OnLoadingStateChange(IWebBrowser browserControl, LoadingStateChangedEventArgs loadingStateChangedArgs)
        {
        }

        public virtual void OnFrameLoadStart(IWebBrowser browserControl, FrameLoadStartEventArgs frameLoadStartArgs)
        {
        }

        public virtual void OnFrameLoadEnd(IWebBrowser browserControl, FrameLoadEndEventArgs frameLoadEndArgs)
        {
            // Skips sub-frames, invalid frames and popup browsers, so the style is added once per
            // main page.
            if (!frameLoadEndArgs.Frame.IsValid || !frameLoadEndArgs.Frame.IsMain || frameLoadEndArgs.Browser.IsPopup)
            {
                return;
            }

            if (string.IsNullOrEmpty(_overrideCss))
            {
                return;
            }

            // Escaping lets the CSS sit inside the double-quoted JavaScript string below; for
            // example, a double quote in the CSS becomes \" instead of ending the literal.
            var myCss = HttpUtility.JavaScriptStringEncode(_overrideCss);

            var jsToExecute = "(function(){ var style = document.createElement('style'); style.type = 'text/css'; style.innerHTML = \"" + myCss + "\"; document.head.appendChild(style); })()";

            try
            {
                browserControl.ExecuteScriptAsync(jsToExecute);
            }
            catch (Exception e)
            {
                // A failed script dispatch is logged and swallowed, so the page still shows, only
                // without the override.
                Logger.Instance.Error(e);
            }
        }

        public virtual void OnLoadError(IWebBrowser browserControl, LoadErrorEventArgs loadErrorArgs)
        {
        }
    }
}
