using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using AldeNo;

namespace ElneRex.Helpers
{
    /// <summary>
    /// Saves a picture of a launcher window as a PNG file in the user's pictures folder
    /// (a sub-folder named after the launcher).
    /// </summary>
    public class ScreenCaptureManager
    {
        public void ScreenCaptureRequest(Window window)
        {
            if (window == null || window.ActualWidth <= 0 || window.ActualHeight <= 0)
                return;

            try
            {
                var dpi = VisualTreeHelper.GetDpi(window);
                var bitmap = new RenderTargetBitmap(
                    (int)Math.Ceiling(window.ActualWidth * dpi.DpiScaleX),
                    (int)Math.Ceiling(window.ActualHeight * dpi.DpiScaleY),
                    dpi.PixelsPerInchX, dpi.PixelsPerInchY, PixelFormats.Pbgra32);
                bitmap.Render(window);

                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), Assembly.GetExecutingAssembly().GetName().Name);
                Directory.CreateDirectory(folder);
                var path = Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".png");

                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                using (var stream = File.Create(path))
                    encoder.Save(stream);

                Logger.Instance.Info("screen capture saved: " + path);
            }
            catch (Exception e)
            {
                Logger.Instance.Error(e);
            }
        }
    }
}
