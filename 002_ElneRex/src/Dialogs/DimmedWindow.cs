using System.Windows;
using System.Windows.Media;

namespace ElneRex.Dialogs
{
    /// <summary>
    /// Half-transparent dark cover laid over a disabled window; its owner sets its bounds.
    /// </summary>
    public class DimmedWindow : Window
    {
        public DimmedWindow()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            ShowActivated = false;
            Focusable = false;
            Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0));
        }
    }
}
