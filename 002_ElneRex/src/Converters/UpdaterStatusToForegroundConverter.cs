/*
 * Picks a foreground brush for an updater status display from the same two bindings as the
 * background converter. A Retrying or Awaiting sub-status wins over the main status and gives
 * BlueBrush. Otherwise UpdateCompleted, Error, Working and Configuring map to the green, red,
 * black and orange resource brushes. Any lookup that finds no SolidColorBrush under its key
 * returns a new transparent brush instead.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using ElneRex;
using Fenberia.Data;

namespace ElneRex.Converters
{
    public class UpdaterStatusToForegroundConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // While App.IsDebug is set no colour is applied, so the target keeps its own
            // foreground.
            if (App.IsDebug)
                return Binding.DoNothing;
            if (values == null || values.Length != 2)
                return Binding.DoNothing;

            // values[0] must be the main status and values[1] the sub-status, each a boxed enum,
            // because the unboxing casts require it.
            var updaterStatus = (UpdaterStatus)values[0];
            var subStatus = (UpdaterSubStatus)values[1];

            if (subStatus == UpdaterSubStatus.Retrying || subStatus == UpdaterSubStatus.Awaiting)
            {
                var blueBrush = Application.Current.Resources["BlueBrush"] as SolidColorBrush;
                if (blueBrush == null)
                    blueBrush = new SolidColorBrush(Colors.Transparent);
                return blueBrush;
            }
            switch (updaterStatus)
            {
                case UpdaterStatus.UpdateCompleted:
                    var blueBrush = Application.Current.Resources["GreenBrush"] as SolidColorBrush;
                    if (blueBrush == null)
                        blueBrush = new SolidColorBrush(Colors.Transparent);
                    return blueBrush;
                case UpdaterStatus.Error:
                    var redBrush = Application.Current.Resources["RedBrush"] as SolidColorBrush;
                    if (redBrush == null)
                        redBrush = new SolidColorBrush(Colors.Transparent);
                    return redBrush;
                case UpdaterStatus.Working:
                    var blackBrush = Application.Current.Resources["BlackBrush"] as SolidColorBrush;
                    if (blackBrush == null)
                        blackBrush = new SolidColorBrush(Colors.Transparent);
                    return blackBrush;
                case UpdaterStatus.Configuring:
                    var orangeBrush = Application.Current.Resources["OrangeBrush"] as SolidColorBrush;
                    if (orangeBrush == null)
                        orangeBrush = new SolidColorBrush(Colors.Transparent);
                    return orangeBrush;
            }
            // Any other main status leaves the foreground unchanged.
            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Status colours cannot be mapped back to statuses, so reverse conversion throws.
            throw new NotSupportedException();
        }
    }
}
