/*
 * Builds display text for a three-value multi-binding. The first value is a template string. Each
 * "%ms" marker in it becomes a composite-format placeholder, and that placeholder is filled from
 * the third value.
 */
using System;
using System.Windows.Data;

namespace ElneRex.Converters
{
    public class FormatSpecifierToStringConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length != 3)
                return Binding.DoNothing;

            if (values[0] == null)
                return Binding.DoNothing;

            var value = (string)values[0];
            // Example: "Wait %ms" becomes "Wait {0}". When the third value is 500, the result is
            // "Wait 500"; when it is null, "Wait {0}" is returned as is.
            value = value.Replace("%ms", "{0}");

            if (values[2] != null)
                return string.Format(value, values[2]);
            return value;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
