/*
 * Resizes popup browser windows opened from third-party pages once a frame finishes loading.
 * Non-popup frames stop after the base handling. For a popup, the URL-decoded address is first
 * checked against a fixed table of URL patterns, and a match resizes the window on the WPF
 * dispatcher. Otherwise a page script is evaluated, and its width and height result decides the
 * size, with 800 by 600 as the fallback.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Threading;
using CefSharp;
using System.Drawing;
using AldeNo;
using ElneRex.Helpers;

namespace ElneRex.CefHandlers
{
    public class ThirdPartyLoadHandler : CommonLoadHandler
    {
        public ThirdPartyLoadHandler(string overrideCss) : base(overrideCss)
        {
        }

        public override async void OnFrameLoadEnd(IWebBrowser browserControl, FrameLoadEndEventArgs frameLoadEndArgs)
        {
            // Base handling runs for every frame, popup or not, so it happens before the popup
            // check returns early.
            base.OnFrameLoadEnd(browserControl, frameLoadEndArgs);

            if (!frameLoadEndArgs.Browser.IsPopup)
            {
                return;
            }

            Logger.Instance.Info(string.Format("ThirdParty popup loaded : {0} , {1}", frameLoadEndArgs.Browser.Identifier, frameLoadEndArgs.Url));
            CefHelper.SetAppIcon(frameLoadEndArgs.Browser);

            string url = HttpUtility.UrlDecode(frameLoadEndArgs.Url);

            // If decoding gives null or empty, the raw URL is used for pattern matching instead.
            if (string.IsNullOrEmpty(url))
            {
                url = frameLoadEndArgs.Url;
            }

            if (ThirdPartyPopupFeatures.TryGetDesirableSizeForCommon(url, out Size desirableSize))
            {
                // The table size goes through GraphicsHelper.ScaleInt for each dimension before
                // the resize is queued on the application dispatcher.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    int popupWidth = GraphicsHelper.ScaleInt(desirableSize.Width);
                    int popupHeight = GraphicsHelper.ScaleInt(desirableSize.Height);
                    CefHelper.SetSize(frameLoadEndArgs.Browser, 0, 0, popupWidth, popupHeight, true);
                }));
                // Returning here skips the script step, so a table match always takes precedence
                // over the page-reported size.
                return;
            }

            // 웹 페이지에서 JS로 사이즈 조절을 지원할 경우 사이즈를 변경하도록 함.
            const string getNcCashScript = "NC.Shop.getNCCashAmount();";

            Task<JavascriptResponse> getCurrentBalanceTask = frameLoadEndArgs.Frame.EvaluateScriptAsync(getNcCashScript);

            // If the evaluation faults, is cancelled, reports failure or returns something other
            // than a dictionary, the popup keeps its current size.
            await getCurrentBalanceTask.ContinueWith(t =>
            {
                if (t.Status != TaskStatus.RanToCompletion)
                {
                    return;
                }

                if (!t.Result.Success)
                {
                    return;
                }

                var sizeResource = t.Result.Result as Dictionary<string, object>;
                if (sizeResource == null)
                {
                    return;
                }

                int width = Convert.ToInt32(sizeResource["width"]);
                int height = Convert.ToInt32(sizeResource["height"]);

                Logger.Instance.Info($"CheckBalance : {width} , {height}");

                // One positive dimension is enough. For example, width 300 and height 0 passes
                // both values through scaling. Only when both are zero or negative does the code
                // fall through to an unscaled 800 by 600.
                if (width > 0 || height > 0)
                {
                    CefHelper.SetSize(frameLoadEndArgs.Browser, 0, 0, GraphicsHelper.ScaleInt(width), GraphicsHelper.ScaleInt(height), true);
                    return;
                }

                CefHelper.SetSize(frameLoadEndArgs.Browser, 0, 0, 800, 600, true);
            });
        }
    }
}
