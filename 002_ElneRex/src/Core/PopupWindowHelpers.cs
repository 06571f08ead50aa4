using System;
using System.Web;
using ElneRex.CefHandlers;

namespace Core
{
    /// <summary>
    /// Window styles the popup handler gives new browser windows.
    /// </summary>
    internal static class NativeWindowStyle
    {
        public enum WindowStyles : uint
        {
            WS_OVERLAPPEDWINDOW = 0x00CF0000
        }

        public static uint GetStyle(WindowStyles style)
        {
            return (uint)style;
        }
    }

    /// <summary>
    /// Opens a popup's address in a separate (system browser) window.
    /// </summary>
    internal static class WindowOpener
    {
        public static void OpenWindow(string url)
        {
            LauncherHelpers.LaunchUrl(url);
        }
    }

    /// <summary>
    /// A popup address may name the page it refers to in its returnUrl parameter; that page is opened instead.
    /// </summary>
    internal static class ReturnUrlReader
    {
        public static bool TryGetReferenceUrl(string url, out string referenceUrl)
        {
            referenceUrl = null;
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                referenceUrl = HttpUtility.ParseQueryString(uri.Query)["returnUrl"];
            }
            return !string.IsNullOrEmpty(referenceUrl);
        }
    }
}
