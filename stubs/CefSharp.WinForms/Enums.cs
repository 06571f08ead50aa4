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
        Continue = 1,
        ContinueAsync = 2
    }

    public enum CefTerminationStatus
    {
        AbnormalTermination,
        ProcessWasKilled,
        ProcessCrashed,
        OutOfMemory
    }

    public enum UrlRequestStatus
    {
        Unknown,
        Success,
        IoPending,
        Canceled,
        Failed
    }

    public enum WindowOpenDisposition
    {
        Unknown,
        CurrentTab,
        SingletonTab,
        NewForegroundTab,
        NewBackgroundTab,
        NewPopup,
        NewWindow
    }

    public enum ResourceType
    {
        MainFrame,
        SubFrame,
        Stylesheet,
        Script,
        Image
    }

    public enum TransitionType
    {
        LinkClicked = 0,
        Explicit = 1,
        AutoSubFrame = 3,
        FormSubmit = 7,
        Reload = 8
    }

    public enum CefMenuCommand
    {
        NotFound = -1,
        Back = 100,
        Forward = 101,
        Reload = 102
    }

    [System.Flags]
    public enum CefEventFlags
    {
        None = 0,
        ShiftDown = 1 << 1,
        ControlDown = 1 << 2,
        AltDown = 1 << 3
    }
}
