// Stand-in for CefSharp.WinForms.ChromiumWebBrowser (not served on NuGet): a WinForms control that
// keeps its address, asks its request handler before each navigation, fetches the page without
// rendering it and raises the load events (start, end with the HTTP status, error) to its load
// handler and subscribers.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        private readonly Browser browser;
        private readonly string initialAddress;
        private IntPtr windowHandle;
        private int lastNavigation;

        public ChromiumWebBrowser()
            : this(null)
        {
        }

        public ChromiumWebBrowser(string address)
        {
            initialAddress = address;
            browser = new Browser(() => windowHandle, Close);
        }

        public event EventHandler<LoadErrorEventArgs> LoadError;

        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;

        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

        public event EventHandler<TitleChangedEventArgs> TitleChanged;

        public string Address { get; private set; }

        public bool IsLoading => browser.IsLoading;

        public bool IsBrowserInitialized { get; private set; }

        public IRequestHandler RequestHandler { get; set; }

        public ILifeSpanHandler LifeSpanHandler { get; set; }

        public ILoadHandler LoadHandler { get; set; }

        public IDownloadHandler DownloadHandler { get; set; }

        public IContextMenuHandler MenuHandler { get; set; }

        public IDragHandler DragHandler { get; set; }

        public IBrowser GetBrowser()
        {
            return browser;
        }

        /// <summary>Navigates off the calling thread, as the real browser does.</summary>
        public void Load(string url)
        {
            Task.Run(() => NavigateAsync(url, TransitionType.Explicit));
        }

        /// <summary>Closing the browser disposes the control on its own thread.</summary>
        private void Close()
        {
            if (IsHandleCreated)
            {
                BeginInvoke(new Action(Dispose));
                return;
            }

            Dispose();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            windowHandle = Handle;
            if (IsBrowserInitialized)
            {
                return;
            }

            IsBrowserInitialized = true;
            LifeSpanHandler?.OnAfterCreated(this, browser);
            if (!string.IsNullOrEmpty(initialAddress))
            {
                Load(initialAddress);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && IsBrowserInitialized)
            {
                IsBrowserInitialized = false;
                if (LifeSpanHandler == null || !LifeSpanHandler.DoClose(this, browser))
                {
                    LifeSpanHandler?.OnBeforeClose(this, browser);
                }
            }

            base.Dispose(disposing);
        }

        private async Task NavigateAsync(string url, TransitionType transitionType)
        {
            var frame = browser.Frame;
            var request = new Request(url, transitionType);
            if (RequestHandler != null && RequestHandler.OnBeforeBrowse(this, browser, frame, request, false, false))
            {
                RaiseLoadError(frame, CefErrorCode.Aborted, "Navigation cancelled by the request handler.", url);
                return;
            }

            var navigation = Interlocked.Increment(ref lastNavigation);
            frame.Url = url;
            Address = url;
            SetLoading(true);
            var start = new FrameLoadStartEventArgs(browser, frame, transitionType);
            LoadHandler?.OnFrameLoadStart(this, start);
            FrameLoadStart?.Invoke(this, start);

            var error = CefErrorCode.None;
            var status = 0;
            string html = null;
            try
            {
                Uri uri;
                if (url != null && url.StartsWith("data:", StringComparison.OrdinalIgnoreCase))
                {
                    // Checked before parsing, since markup can outgrow the longest Uri.
                    status = 200;
                    html = ReadDataUrl(url);
                }
                else if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
                {
                    error = CefErrorCode.InvalidUrl;
                }
                else if (uri.Scheme == "about")
                {
                    status = 200;
                }
                else if (uri.IsFile)
                {
                    status = File.Exists(uri.LocalPath) ? 200 : 404;
                    error = status == 200 ? CefErrorCode.None : CefErrorCode.FileNotFound;
                    html = status == 200 ? File.ReadAllText(uri.LocalPath) : null;
                }
                else if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                {
                    var requestCallback = new RequestCallback();
                    if (RequestHandler != null && RequestHandler.OnBeforeResourceLoad(this, browser, frame, request, requestCallback) == CefReturnValue.Cancel)
                    {
                        error = CefErrorCode.Aborted;
                    }
                    else
                    {
                        var message = new HttpRequestMessage(new HttpMethod(request.Method), request.Url);
                        foreach (string name in request.Headers)
                        {
                            message.Headers.TryAddWithoutValidation(name, request.Headers[name]);
                        }

                        if (!string.IsNullOrEmpty(Cef.UserAgent))
                        {
                            message.Headers.TryAddWithoutValidation("User-Agent", Cef.UserAgent);
                        }

                        using (var response = await Cef.Client.SendAsync(message).ConfigureAwait(false))
                        {
                            // Redirects are followed; the address becomes where they led.
                            var final = response.RequestMessage.RequestUri.AbsoluteUri;
                            if (final != url && navigation == lastNavigation)
                            {
                                frame.Url = final;
                                Address = final;
                            }

                            status = (int)response.StatusCode;
                            html = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        }
                    }
                }
                else
                {
                    // A custom scheme is handed to its registered factory; an unknown one fails.
                    var factory = Cef.GetSchemeHandlerFactory(uri.Scheme);
                    if (factory == null || factory.Create(browser, frame, uri.Scheme, request) == null)
                    {
                        error = CefErrorCode.UnknownUrlScheme;
                    }
                    else
                    {
                        status = 200;
                    }
                }
            }
            catch (HttpRequestException e)
            {
                var socket = e.InnerException as SocketException;
                error = socket == null ? CefErrorCode.ConnectionFailed
                    : socket.SocketErrorCode == SocketError.HostNotFound ? CefErrorCode.NameNotResolved
                    : socket.SocketErrorCode == SocketError.ConnectionRefused ? CefErrorCode.ConnectionRefused
                    : CefErrorCode.ConnectionFailed;
            }
            catch (TaskCanceledException)
            {
                error = CefErrorCode.TimedOut;
            }
            catch (Exception)
            {
                error = CefErrorCode.Failed;
            }

            // A later navigation replaced this one while it was fetched.
            if (navigation != lastNavigation)
            {
                RaiseLoadError(frame, CefErrorCode.Aborted, "Navigation replaced by a later one.", url);
                return;
            }

            if (error != CefErrorCode.None)
            {
                RaiseLoadError(frame, error, error.ToString(), url);
            }
            else
            {
                var title = html == null ? null : Regex.Match(html, "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (title != null && title.Success)
                {
                    TitleChanged?.Invoke(this, new TitleChangedEventArgs(WebUtility.HtmlDecode(title.Groups[1].Value.Trim())));
                }

                var end = new FrameLoadEndEventArgs(browser, frame, status);
                LoadHandler?.OnFrameLoadEnd(this, end);
                FrameLoadEnd?.Invoke(this, end);
            }

            SetLoading(false);
        }

        private void RaiseLoadError(Frame frame, CefErrorCode code, string text, string url)
        {
            var args = new LoadErrorEventArgs(browser, frame, code, text, url);
            LoadHandler?.OnLoadError(this, args);
            LoadError?.Invoke(this, args);
        }

        private void SetLoading(bool isLoading)
        {
            browser.IsLoading = isLoading;
            var args = new LoadingStateChangedEventArgs(browser, isLoading);
            LoadHandler?.OnLoadingStateChange(this, args);
            LoadingStateChanged?.Invoke(this, args);
        }

        private static string ReadDataUrl(string url)
        {
            var comma = url.IndexOf(',');
            var data = comma < 0 ? string.Empty : url.Substring(comma + 1);
            return url.Substring(0, Math.Max(comma, 0)).EndsWith(";base64", StringComparison.OrdinalIgnoreCase)
                ? Encoding.UTF8.GetString(Convert.FromBase64String(data))
                : Uri.UnescapeDataString(data);
        }

        /// <summary>Answers of the request handler that arrive later; the request runs on either way.</summary>
        private sealed class RequestCallback : IRequestCallback
        {
            public void Continue(bool allow)
            {
            }
        }
    }
}
