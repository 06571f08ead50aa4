using CefSharp;

namespace ElneRex.CefHandlers
{
    /// <summary>
    /// The drag handler of the launcher's pop-up browsers. The browser asks it nothing yet
    /// (IDragHandler has no members in use), so the browser's own drag behaviour stays.
    /// </summary>
    public class CustomDragHandler : IDragHandler
    {
    }
}
