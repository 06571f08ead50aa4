/*
 * Returns Visibility.Collapsed for every input and ignores the value, target type and parameter,
 * so any element bound through it stays hidden; converting back throws.
 */
using System;
using System.Windows.Data;

namespace ElneRex.Converters
{
  public class CollapsedForBetaConverter : IValueConverter
  {
    public CollapsedForBetaConverter()
    {
    }

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return System.Windows.Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }

  }
}
