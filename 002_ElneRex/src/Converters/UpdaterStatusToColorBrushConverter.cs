/*
 * Maps two bound values, an updater status and sub-status, to a brush for a WPF multi-binding. The
 * sub-status is checked first: game-launched or post-processing overrides the status, and
 * otherwise the status picks the brush. While the launcher view re-initializes, on malformed
 * input, or for unlisted statuses, it returns Binding.DoNothing so the target keeps its current
 * value. Conversion runs one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Fenberia.Data;

namespace ElneRex.Converters
{

    public class UpdaterStatusToColorBrushConverter : IMultiValueConverter
    {
        public UpdaterStatusToColorBrushConverter()
        {
        }
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Skips updates during view re-initialization and leaves the target untouched.
            if (Launcher.IsViewReInitializing)
                return Binding.DoNothing;

            if (values == null || values.Length != 2)
                return Binding.DoNothing;

            // The binding must supply the status first and the sub-status second; values of other
            // types make these casts throw.
            UpdaterStatus updaterStatus = (UpdaterStatus)values[0];
            UpdaterSubStatus updaterSubStatus = (UpdaterSubStatus)values[1];

            // The sub-status wins over the status, so Failed with GameLaunched yields #383f50, not
            // #e9a20f.
            if (updaterSubStatus == UpdaterSubStatus.GameLaunched || updaterSubStatus == UpdaterSubStatus.PostProcessing)
                return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#383f50")) ??
                       new SolidColorBrush(new Color());

            switch (updaterStatus)
            {
                case UpdaterStatus.InProgress:
                    SolidColorBrush blue = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#11a8f4"));
                    return blue ?? new SolidColorBrush(new Color());
                case UpdaterStatus.Paused:
                    SolidColorBrush pink = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    return pink ?? new SolidColorBrush(new Color());
                case UpdaterStatus.Failed:
                    SolidColorBrush orange = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e9a20f"));
                    return orange ?? new SolidColorBrush(new Color());
                case UpdaterStatus.Complete:
                    SolidColorBrush green = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#383f50"));
                    return green ?? new SolidColorBrush(new Color());

                // Statuses not listed above leave the current brush in place.
                default:
                    return Binding.DoNothing;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Only source-to-target binding is supported.
            throw new NotSupportedException();
        }
        #endregion
    }
}
