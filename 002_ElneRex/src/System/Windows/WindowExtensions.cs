/*
 * Shows a WPF window, restores it if minimized, then asks to bring it to the foreground.
 */
using System.Windows;
using System.Windows.Interop;



namespace System.Windows
{
    public static class WindowExtensions
    {
		public static void ShowForcibly(this Window myself)
		{
			var existed = myself;
			existed.Show();
			// Show leaves the window state unchanged, so a minimized window is restored here.
			if (existed.WindowState == WindowState.Minimized)
			{
				existed.WindowState = WindowState.Normal;
			}
			var isForegrounded = existed.Activate();
		}
	}
}
