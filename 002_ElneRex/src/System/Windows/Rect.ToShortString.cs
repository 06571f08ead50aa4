/*
 * Formats a WPF Rect as its top-left corner and size in culture-independent text.
 */
using System;
using System.Windows;

namespace System.Windows
{
    public static class RectExtensions
    {
        public static string ToShortString(this Rect rect)
        {
			var format = System.Globalization.CultureInfo.InvariantCulture;
			var formatString = "({0},{1}), ({2} x {3})";
			var param = new object[] { rect.Left, rect.Top, rect.Width, rect.Height };
			// Example: a Rect at (1.5, 2) sized 3 by 4 yields "(1.5,2), (3 x 4)", with a dot
			// separator in every locale.
			return String.Format(format, formatString, param);
		}
    }
}
