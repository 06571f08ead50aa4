/*
 * Computes a rectangle of the given size centred over the application's WPF main window, or over
 * the primary screen when there is no main window.
 */
namespace ElneRex.Helpers
{
    using System.Drawing;
    using System.Windows.Forms;

    public static class LocationHelper
    {
        public static Rectangle GetLocationOnAppCenter(Size size)
        {
            Rectangle rc;
            if (System.Windows.Application.Current.MainWindow != null)
            {
                var mainWindow = System.Windows.Application.Current.MainWindow;
                rc = new Rectangle();
                rc.X = (int)mainWindow.Left;
                rc.Y = (int)mainWindow.Top;
                rc.Width = (int)mainWindow.Width;
                rc.Height = (int)mainWindow.Height;
            }
            else
            {
                rc = new Rectangle();
            }

            var result = new Rectangle();
            // A main window at the origin with zero size also equals Rectangle.Empty and takes
            // this screen-centred path.
            if (rc == Rectangle.Empty)
            {
                if (Screen.PrimaryScreen == null)
                {
                    result.X = 0;
                    result.Y = 0;
                    result.Width = size.Width;
                    result.Height = size.Height;
                    return result;
                }
                result.X = ((int)System.Windows.SystemParameters.PrimaryScreenWidth - size.Width) / 2;
                result.Y = ((int)System.Windows.SystemParameters.PrimaryScreenHeight - size.Height) / 2;
                result.Width = size.Width;
                result.Height = size.Height;
                return result;
            }
            result.X = rc.X;
            // Each offset is half the size difference: a window at (100,50) of 800x600 and a
            // 400x300 size give (300,200). A size larger than the window yields a negative offset.
            result.X += (rc.Width - size.Width) / 2;
            result.Y = rc.Y;
            result.Y += (rc.Height - size.Height) / 2;
            result.Width = size.Width;
            result.Height = size.Height;
            return result;
        }
    }
}
