// Stand-in for CefSharp (not served on NuGet): the enums the launcher's browser code names.
namespace CefSharp
{
    public enum CefErrorCode
    {
        None = 0,
        Failed = -2,
        Aborted = -3,
        FileNotFound = -6,
        TimedOut = -7,
        ConnectionRefused = -102,
        ConnectionFailed = -104,
        NameNotResolved = -105,
        InvalidUrl = -300,
        UnknownUrlScheme = -302
    }

    public enum CefReturnValue
    {
        Cancel = 0,
        Continue = 1
    }

    public enum CefTerminationStatus
    {
    }

    public enum UrlRequestStatus
    {
    }

    public enum WindowOpenDisposition
    {
    }

    public enum ResourceType
    {
        MainFrame
    }

    public enum TransitionType
    {
        LinkClicked = 0,
        Explicit = 1,
        FormSubmit = 7
    }

    public enum CefMenuCommand
    {
    }

    public enum CefEventFlags
    {
    }
}
