// Stand-in for CefSharp (not served on NuGet): arguments of the load events and the data items
// (cookie, download) the launcher's handlers read.
using System;

namespace CefSharp
{
    public class FrameLoadStartEventArgs : EventArgs
    {
        public FrameLoadStartEventArgs(IBrowser browser, IFrame frame, TransitionType transitionType)
        {
            Browser = browser;
            Frame = frame;
            Url = frame.Url;
            TransitionType = transitionType;
        }

        public IBrowser Browser { get; }

        public IFrame Frame { get; }

        public string Url { get; }

        public TransitionType TransitionType { get; }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(IBrowser browser, IFrame frame, int httpStatusCode)
        {
            Browser = browser;
            Frame = frame;
            Url = frame.Url;
            HttpStatusCode = httpStatusCode;
        }

        public IBrowser Browser { get; }

        public IFrame Frame { get; }

        public string Url { get; }

        public int HttpStatusCode { get; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public LoadErrorEventArgs(IBrowser browser, IFrame frame, CefErrorCode errorCode, string errorText, string failedUrl)
        {
            Browser = browser;
            Frame = frame;
            ErrorCode = errorCode;
            ErrorText = errorText;
            FailedUrl = failedUrl;
        }

        public IBrowser Browser { get; }

        public IFrame Frame { get; }

        public CefErrorCode ErrorCode { get; }

        public string ErrorText { get; }

        public string FailedUrl { get; }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(IBrowser browser, bool isLoading)
        {
            Browser = browser;
            IsLoading = isLoading;
        }

        public IBrowser Browser { get; }

        public bool IsLoading { get; }
    }

    public class TitleChangedEventArgs : EventArgs
    {
        public TitleChangedEventArgs(string title)
        {
            Title = title;
        }

        public string Title { get; }
    }

    public class Cookie
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public string Domain { get; set; }
    }

    public class DownloadItem
    {
        public string SuggestedFileName { get; set; }

        public bool IsComplete { get; set; }

        public bool IsCancelled { get; set; }
    }
}
