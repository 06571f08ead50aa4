/*
 * Returns Visibility.Collapsed for every input, ignoring value, parameter and culture. Any element
 * whose Visibility binds through it therefore stays collapsed, and reverse conversion throws.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace ElneRex.Converters
{
    public class VisibleForBetaConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
