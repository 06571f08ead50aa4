/*
 * Turns the bound value into text and passes it to Res.GetResource, returning whatever that gives
 * back.
 */
using System;
using System.Windows.Data;

namespace ElneRex.Converters
{
    public class LegacyResourceToResourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value, or one whose text is empty, leaves the target unchanged instead of
            // doing a lookup.
            if (value == null || string.IsNullOrEmpty(value.ToString()))
                return Binding.DoNothing;

            return Res.GetResource(value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding is one-way only, so writing back throws.
            throw new NotSupportedException();
        }
    }
}
