// Stand-in for CefSharp (not served on NuGet): browser, frame and request objects as the
// launcher's handlers see them. There is no page engine, so scripts are not run.
using System;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;

namespace CefSharp
{
    public interface IWebBrowser : IDisposable
    {
        event EventHandler<LoadErrorEventArgs> LoadError;

        event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;

        event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

        string Address { get; }

        bool IsLoading { get; }

        IRequestHandler RequestHandler { get; set; }

        ILifeSpanHandler LifeSpanHandler { get; set; }

        ILoadHandler LoadHandler { get; set; }

        IDownloadHandler DownloadHandler { get; set; }

        IContextMenuHandler MenuHandler { get; set; }

        IDragHandler DragHandler { get; set; }

        void Load(string url);

        IBrowser GetBrowser();
    }

    public interface IBrowser
    {
        int Identifier { get; }

        bool IsPopup { get; }

        bool IsLoading { get; }

        IFrame MainFrame { get; }

        IBrowserHost GetHost();
    }

    public interface IBrowserHost
    {
        IntPtr GetWindowHandle();

        void CloseBrowser(bool forceClose);
    }

    public interface IFrame
    {
        bool IsValid { get; }

        bool IsMain { get; }

        string Url { get; }

        IBrowser Browser { get; }

        void ExecuteJavaScriptAsync(string code);

        Task<JavascriptResponse> EvaluateScriptAsync(string script, string scriptUrl = "about:blank", int startLine = 1, TimeSpan? timeout = null);
    }

    public interface IRequest
    {
        string Url { get; set; }

        string Method { get; set; }

        NameValueCollection Headers { get; set; }

        ResourceType ResourceType { get; }

        TransitionType TransitionType { get; }
    }

    public class JavascriptResponse
    {
        public bool Success { get; set; }

        public string Message { get; set; }

        public object Result { get; set; }
    }

    internal sealed class Browser : IBrowser, IBrowserHost
    {
        private static int lastIdentifier;

        internal Browser(Func<IntPtr> windowHandle, Action close)
        {
            Identifier = Interlocked.Increment(ref lastIdentifier);
            this.windowHandle = windowHandle;
            this.close = close;
            Frame = new Frame(this);
        }

        private readonly Func<IntPtr> windowHandle;
        private readonly Action close;

        internal Frame Frame { get; }

        public int Identifier { get; }

        public bool IsPopup => false;

        public bool IsLoading { get; internal set; }

        public IFrame MainFrame => Frame;

        public IBrowserHost GetHost() => this;

        public IntPtr GetWindowHandle() => windowHandle();

        public void CloseBrowser(bool forceClose) => close();
    }

    internal sealed class Frame : IFrame
    {
        internal Frame(IBrowser browser)
        {
            Browser = browser;
        }

        public bool IsValid => true;

        public bool IsMain => true;

        public string Url { get; internal set; }

        public IBrowser Browser { get; }

        /// <summary>No page engine: the script is dropped.</summary>
        public void ExecuteJavaScriptAsync(string code)
        {
        }

        /// <summary>No page engine: every evaluation fails, as in a page without scripting.</summary>
        public Task<JavascriptResponse> EvaluateScriptAsync(string script, string scriptUrl = "about:blank", int startLine = 1, TimeSpan? timeout = null)
        {
            return Task.FromResult(new JavascriptResponse { Success = false, Message = "Scripts are not run by this browser." });
        }
    }

    internal sealed class Request : IRequest
    {
        internal Request(string url, TransitionType transitionType)
        {
            Url = url;
            Method = "GET";
            Headers = new NameValueCollection();
            TransitionType = transitionType;
        }

        public string Url { get; set; }

        public string Method { get; set; }

        public NameValueCollection Headers { get; set; }

        public ResourceType ResourceType => ResourceType.MainFrame;

        public TransitionType TransitionType { get; }
    }
}
