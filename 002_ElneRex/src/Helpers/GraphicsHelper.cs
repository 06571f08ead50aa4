/*
 * Keeps one shared display scale factor and converts WPF rectangles, drawing sizes and integers
 * between unscaled and scaled units with it. InitializeDpiScale or UpdateDpiScale sets the factor.
 * Until then it is 1.0, so every conversion returns its input unchanged. Scale methods multiply by
 * the factor, Restore methods divide by it, and both axes use the same factor.
 */
namespace ElneRex.Helpers
{
    public static class GraphicsHelper
    {
        /// <summary>
        /// Shared by every conversion below. Only the horizontal DPI scale is stored.
        /// </summary>
        private static double _dpiScale = 1.0;

        public static void InitializeDpiScale(System.Windows.Media.Visual visual)
        {
            // With no visual, the previous factor stays in place.
            if (visual == null)
            {
                return;
            }

            try
            {
                var dpi = System.Windows.Media.VisualTreeHelper.GetDpi(visual);
                _dpiScale = dpi.DpiScaleX;
            }
            catch (System.Exception e)
            {
                // A failed DPI query falls back to 1.0 instead of keeping the old factor.
                _dpiScale = 1.0;

                System.Diagnostics.Debug.WriteLine(System.String.Format("GraphicsHelper::InitializeDpiScale; PresentationSource issue! ({0})", e));
            }

            // The percent value is truncated to an int before formatting, so 1.25 gives "125.00".
            var scale = System.String.Format("{0:f2}", (int)(_dpiScale * 100.0));

            System.Diagnostics.Debug.WriteLine("GraphicsHelper; Scale", scale);
        }

        public static void UpdateDpiScale(double newDpiScale)
        {
            _dpiScale = newDpiScale;

            var scale = System.String.Format("{0:f2}", (int)(_dpiScale * 100.0));

            System.Diagnostics.Debug.WriteLine("GraphicsHelper; Scale", scale);
        }

        public static System.Windows.Rect ScaleRect(System.Windows.Rect rect)
        {
            return ScaleRect(rect, _dpiScale, _dpiScale);
        }

        public static System.Windows.Rect RestoreRect(System.Windows.Rect rect)
        {
            // Restoring uses the reciprocal, so a factor of 1.25 scales by 0.8.
            return ScaleRect(rect, 1 / _dpiScale, 1 / _dpiScale);
        }

        private static System.Windows.Rect ScaleRect(System.Windows.Rect rect, double x, double y)
        {
            try
            {
                // Rect is a struct, so only this copy is scaled and the caller's rectangle is
                // untouched. On an exception the copy is still returned.
                rect.Scale(x, y);
            }
            catch (System.Exception e)
            {
                NLog.LogManager.GetCurrentClassLogger().Error(System.String.Format("Scale rectangle with X: {0}, Y: {1}!", x, y));
                NLog.LogManager.GetCurrentClassLogger().Error(e);

                System.Diagnostics.Debug.WriteLine("Scaling rectangle maybe wrong!");
            }

            return rect;
        }
        
        public static System.Drawing.Size ScaleSize(System.Drawing.Size size)
        {
            // The casts truncate toward zero. At 1.25, a width of 101 becomes 126, and restoring
            // 126 gives 100, so a round trip can lose a unit.
            int width = (int)(size.Width * _dpiScale);
            int height = (int)(size.Height * _dpiScale);

            return new System.Drawing.Size(width, height);
        }

        public static System.Drawing.Size RestoreSize(System.Drawing.Size size)
        {
            var width = (int)(size.Width / _dpiScale);
            var height = (int)(size.Height / _dpiScale);

            return new System.Drawing.Size(width, height);
        }

        public static int ScaleInt(int value)
        {
            return (int)(value * _dpiScale);
        }

        public static int RestoreInt(int value)
        {
            // Truncates like RestoreSize, so 5 at a factor of 1.5 gives 3.
            return (int)(value / _dpiScale);
        }
    }
}
