using System.Windows;

namespace ElneRex.Utility
{
    public static class WpfUtils
    {
        /// <summary>
        /// The window's client control (its content) and that control's place in the window; false
        /// when the window has no laid-out content.
        /// </summary>
        public static bool ClientPosition(Window window, out FrameworkElement clientControl, out Rect clientRect)
        {
            clientControl = window?.Content as FrameworkElement;
            clientRect = Rect.Empty;
            if (clientControl == null || !clientControl.IsLoaded)
            {
                return false;
            }

            clientRect = new Rect(clientControl.TranslatePoint(new Point(0, 0), window), clientControl.RenderSize);
            return true;
        }
    }
}
