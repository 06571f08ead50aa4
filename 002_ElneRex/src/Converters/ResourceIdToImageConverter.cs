/*
 * Looks up a resource string through Res.Instance.GetResource. The optional prefix comes from the
 * converter parameter and the key from the bound value, and a non-empty result is returned to the
 * target.
 */
using System;
using System.Windows.Data;
using ElneRex;

namespace ElneRex.Converters
{
    public class ResourceIdToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string world = "";

            // A null value still goes ahead with an empty key when a parameter is given, so a
            // prefix alone can select a resource.
            if (value == null)
            {
                if (parameter == null)
                    return Binding.DoNothing;
            }
            else
            {
                world = value.ToString();
            }

            string imgTag = string.Empty;
            string prefix = string.Empty;
            if (parameter == null)
                prefix = "";
            else
                prefix = parameter.ToString();

            imgTag = Res.Instance.GetResource(prefix, world);

            // A null or empty lookup result leaves the target unchanged.
            if (!string.IsNullOrEmpty(imgTag))
                return imgTag;

            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
