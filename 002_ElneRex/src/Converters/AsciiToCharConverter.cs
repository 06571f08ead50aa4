/*
 * Strips every "&" from a bound string, then replaces one embedded string with another. It only
 * converts one way, and values that are not strings leave the binding target unchanged.
 */
using System;
using System.Windows.Data;
using Core;


namespace ElneRex.Converters {
  public class AsciiToCharConverter : IValueConverter
  {
    public AsciiToCharConverter ()
    {
    }

    public object Convert (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value as string == null)
        return Binding.DoNothing;

      // Ampersands are removed first, so "&Open" becomes "Open" before the second replacement runs
      // on what is left.
      string accessKeySymbol = ((string)value).Replace("&", "").Replace(EmbeddedStrings.ReadString(30653), EmbeddedStrings.ReadString(30658));

      return accessKeySymbol;
    }

    public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException ();
    }
  }
}
