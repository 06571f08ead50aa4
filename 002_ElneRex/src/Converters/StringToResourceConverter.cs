/*
 * Passes the bound value's text to Res.GetResource and returns the result. Unlike the legacy
 * converter, a null value yields null, which clears the target instead of leaving it unchanged.
 */
using System;
using System.Windows.Data;

namespace ElneRex.Converters
{
    public class StringToResourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;
            return Res.GetResource(value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
