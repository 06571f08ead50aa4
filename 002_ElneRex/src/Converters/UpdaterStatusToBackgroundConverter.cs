/*
 * Chooses a background brush for an updater status display from two bound values: the main
 * UpdaterStatus and an UpdaterSubStatus. The sub-status is checked first, so Retrying or Awaiting
 * overrides every main status. Otherwise each of four main statuses maps to a named brush in the
 * application resources. A brush missing from the resources falls back to a new transparent brush,
 * and nothing is applied while App.IsDebug is set.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Fenberia.Data;
using ElneRex;

namespace ElneRex.Converters
{
    public class UpdaterStatusToBackgroundConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (App.IsDebug)
                return Binding.DoNothing;
            // Both values must be present and must be boxed values of these two enums in this
            // order, because the unboxing casts below require exact types.
            if (values == null || values.Length != 2)
                return Binding.DoNothing;

            var updaterStatus = (UpdaterStatus)values[0];
            var subStatus = (UpdaterSubStatus)values[1];

            if (subStatus == UpdaterSubStatus.Retrying || subStatus == UpdaterSubStatus.Awaiting)
            {
                SolidColorBrush whiteBrush = Application.Current.Resources["WhiteBrush"] as SolidColorBrush;
                if (whiteBrush == null)
                    whiteBrush = new SolidColorBrush(Colors.Transparent);
                return whiteBrush;
            }

            switch (updaterStatus)
            {
                case UpdaterStatus.UpdateCompleted:
                    SolidColorBrush cyanBrush = Application.Current.Resources["CyanBrush"] as SolidColorBrush;
                    if (cyanBrush == null)
                        cyanBrush = new SolidColorBrush(Colors.Transparent);
                    return cyanBrush;
                case UpdaterStatus.Error:
                    // This uses the same lookup with a transparent fallback as the other cases,
                    // written with the null-coalescing operator.
                    return Application.Current.Resources["SemiRedBrush"] as SolidColorBrush ?? new SolidColorBrush(Colors.Transparent);
                case UpdaterStatus.Working:
                    return Application.Current.Resources["SemiSeaBrush"] as SolidColorBrush ?? new SolidColorBrush(Colors.Transparent);
                case UpdaterStatus.Configuring:
                    SolidColorBrush darkKhakiBrush = Application.Current.Resources["DarkKhakiBrush"] as SolidColorBrush;
                    if (darkKhakiBrush == null)
                        darkKhakiBrush = new SolidColorBrush(Colors.Transparent);
                    return darkKhakiBrush;
            }
            // Any main status not listed above leaves the background as it was.
            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
