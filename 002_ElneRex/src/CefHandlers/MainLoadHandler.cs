/*
 * Turns frame load starts and ends into events and sizes popup windows after they load. Start and
 * end events are each dropped when the URL equals the last one reported. A non-popup load raises
 * the end event as soon as the base handler has run. For a popup, a size is first looked up in a
 * per-URL table. If a size is found, it is applied on the WPF dispatcher. If not, a script run in
 * the frame reports the page's width and height, and the window is sized from them. The end event
 * for a popup follows the sizing step.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AldeNo;

namespace ElneRex.CefHandlers
{
    using System.Drawing;
    using System.Windows.Threading;
    using CefSharp;
    using Core;
    using Fenberia.Infrastructure;
    using ElneRex.Helpers;
    using CysaNo;

    public class MainLoadHandler : CommonLoadHandler
    {
        #region Fields

        /// <summary>
        /// Both remembered URLs belong to this handler instance and are shared across every frame
        /// and browser it serves.
        /// </summary>
        private string lastEndedUrl;
        private string lastStartedUrl;

        #endregion

        #region Constructors and Destructors

        public MainLoadHandler(string overrideCss)
            : base(overrideCss)
        {
        }

        #endregion

        #region Public Methods and Operators

        public override void OnFrameLoadStart(IWebBrowser browserControl, FrameLoadStartEventArgs frameLoadStartArgs)
        {
            this.OnFrameLoadStarted(frameLoadStartArgs);
        }

        public override async void OnFrameLoadEnd(IWebBrowser browserControl, FrameLoadEndEventArgs frameLoadEndArgs)
        {
            // The base handler runs first for every frame, popup or not.
            base.OnFrameLoadEnd(browserControl, frameLoadEndArgs);

            if (!frameLoadEndArgs.Browser.IsPopup)
            {
                this.OnFrameLoadEnded(frameLoadEndArgs);

                return;
            }

            Logger.Instance.Info(
                string.Format(
                    EmbeddedStrings.ReadString(56963),
                    frameLoadEndArgs.Browser.Identifier,
                    frameLoadEndArgs.Url));

            CefHelper.SetAppIcon(frameLoadEndArgs.Browser);

            // The size-source URL is the lookup key. When none is found (null or empty), the
            // loaded URL itself is used.
            var sizeUrl = SizeSourceUrlFinder.GetSizeSourceUrl(frameLoadEndArgs.Url);
            if (string.IsNullOrEmpty(sizeUrl))
            {
                sizeUrl = frameLoadEndArgs.Url;
            }

            Size size;
            if (ThirdPartyPopupFeatures.TryGetDesirableSizeForCommon(sizeUrl, out size))
            {
                // The resize is queued on the application dispatcher at a priority read from
                // resources. OnFrameLoadEnded below is therefore raised before the resize actually
                // runs.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(
                    (DispatcherPriority)ResourceReader.ReadInt32(23864),
                    new Action(
                        () =>
                        {
                            // Resource-read offsets are added to the table size before
                            // GraphicsHelper.ScaleInt scales the sum.
                            var width = GraphicsHelper.ScaleInt(size.Width + ResourceReader.ReadInt32(23804));
                            var height = GraphicsHelper.ScaleInt(size.Height + ResourceReader.ReadInt32(23808));

                            CefHelper.SetSize(
                                frameLoadEndArgs.Browser,
                                ResourceReader.ReadInt32(23812),
                                ResourceReader.ReadInt32(23816),
                                width,
                                height,
                                ResourceReader.ReadInt32(23820) != 0);
                        }));

                this.OnFrameLoadEnded(frameLoadEndArgs);

                return;
            }

            // the page reports its own size
            var script = EmbeddedStrings.ReadString(57024);

            // A null timeout is passed, so the continuation waits for the script however long it
            // takes.
            await frameLoadEndArgs.Frame.EvaluateScriptAsync(
                    script,
                    EmbeddedStrings.ReadString(15654),
                    ResourceReader.ReadInt32(23868),
                    null)
                .ContinueWith(
                    (Task<JavascriptResponse> task) =>
                    {
                        // Only a task that ran to completion has a Result that can be read
                        // below; faulted or cancelled tasks return here.
                        if (task.Status != TaskStatus.RanToCompletion)
                        {
                            return;
                        }

                        // Success is false when the script itself failed; no resize happens and
                        // the end event is not raised for this load.
                        if (!task.Result.Success)
                        {
                            return;
                        }

                        // The result must come back as a dictionary with both size keys; any other
                        // shape ends here without raising the end event.
                        var result = task.Result.Result as Dictionary<string, object>;
                        if (result == null)
                        {
                            return;
                        }

                        var width = Convert.ToInt32(result[EmbeddedStrings.ReadString(56916)]);
                        var height = Convert.ToInt32(result[EmbeddedStrings.ReadString(56919)]);

                        Logger.Instance.Info(string.Format(EmbeddedStrings.ReadString(56922), width, height));

                        // If either dimension exceeds its threshold, the window takes the page's
                        // own size, scaled. Otherwise it gets fixed resource-read dimensions that
                        // ignore the reported size.
                        if (width > ResourceReader.ReadInt32(23824) || height > ResourceReader.ReadInt32(23828))
                        {
                            CefHelper.SetSize(
                                frameLoadEndArgs.Browser,
                                ResourceReader.ReadInt32(23832),
                                ResourceReader.ReadInt32(23836),
                                GraphicsHelper.ScaleInt(width),
                                GraphicsHelper.ScaleInt(height),
                                ResourceReader.ReadInt32(23840) != 0);
                        }
                        else
                        {
                            CefHelper.SetSize(
                                frameLoadEndArgs.Browser,
                                ResourceReader.ReadInt32(23844),
                                ResourceReader.ReadInt32(23848),
                                ResourceReader.ReadInt32(23852),
                                ResourceReader.ReadInt32(23856),
                                ResourceReader.ReadInt32(23860) != 0);
                        }

                        this.OnFrameLoadEnded(frameLoadEndArgs);
                    });
        }

        #endregion

        #region Public Events

        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStarted;

        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnded;

        #endregion

        #region Methods

        /// <summary>
        /// Only consecutive repeats are dropped. Ends for URLs A, A, B, A raise events for A, B, A.
        /// </summary>
        protected virtual void OnFrameLoadEnded(FrameLoadEndEventArgs e)
        {
            if (this.lastEndedUrl == e.Url)
            {
                return;
            }

            this.lastEndedUrl = e.Url;

            // The delegate is copied to a local so an unsubscribe between the null check and the
            // call cannot leave it null.
            var handler = this.FrameLoadEnded;
            if (handler != null)
            {
                handler(this, e);
            }

            // This check runs only after a new URL has raised the event, so a repeated load of
            // this page does not close the warning again.
            if (e.Url.Contains("/launcher/stating/metamorphoses.aspx"))
            {
                if (CompatChannel.NeedAntiClockOptimize())
                {
                    AntiClockOptimizeWarning.Close();
                }
            }
        }

        protected virtual void OnFrameLoadStarted(FrameLoadStartEventArgs e)
        {
            // This check uses its own remembered URL, independent of the end-event one, so a start
            // and an end for the same URL are both raised.
            if (this.lastStartedUrl == e.Url)
            {
                return;
            }

            this.lastStartedUrl = e.Url;

            var handler = this.FrameLoadStarted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion
    }
    
}
