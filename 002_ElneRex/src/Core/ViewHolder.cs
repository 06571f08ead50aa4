/*
 * Stores one WPF FrameworkElement in a static field shared across the assembly; it is null until
 * assigned.
 */
using System.Windows;
using System.Windows.Forms;

namespace Core;

internal sealed class ViewHolder
{
	internal static FrameworkElement CurrentView;
}
