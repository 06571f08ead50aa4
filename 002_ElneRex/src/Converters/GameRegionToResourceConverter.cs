/*
 * Turns a bound GameRegion into display text by passing its name to ResourceHelper.Resolve. When
 * that lookup gives nothing usable, the plain name is shown instead.
 */
using System.Windows.Data;
using System;
using Fenberia.Data;

namespace ElneRex.Converters {
  public class GameRegionToResourceConverter : IValueConverter {
    public GameRegionToResourceConverter ()
    {
    }

    public object Convert (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Any value that is not a boxed GameRegion becomes null here, and the converter returns
      // Binding.DoNothing.
      GameRegion? region = value as GameRegion?;

      if (region == null)
        return Binding.DoNothing;

      string languageResource = ResourceHelper.Resolve(region.ToString());

      // A blank or whitespace-only lookup result counts as missing.
      if (string.IsNullOrWhiteSpace(languageResource))
        return region.ToString();
      else
        return languageResource;
    }

    public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException ();
    }
  }
}
