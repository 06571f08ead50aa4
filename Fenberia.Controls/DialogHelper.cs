using System;
using System.Diagnostics;
using System.Windows;

namespace Fenberia.Controls
{
    /// <summary>
    /// Shared steps of the alert and confirm windows: modal show over the main window on the UI
    /// thread, closing with a result, and opening a link in the default browser.
    /// </summary>
    internal static class DialogHelper
    {
        internal static bool? ShowOwned(Func<Window> create)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
                return dispatcher.Invoke(() => ShowOwned(create));

            Window window = create();
            Window owner = Application.Current?.MainWindow;
            if (owner != null && owner != window && owner.IsVisible)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            return window.ShowDialog();
        }

        internal static void Close(Window window, bool? result)
        {
            try
            {
                window.DialogResult = result;
            }
            catch (InvalidOperationException)
            {
                // Shown modeless: DialogResult cannot be set, so the window is just closed.
                window.Close();
            }
        }

        internal static void OpenUri(string uri)
        {
            if (!string.IsNullOrEmpty(uri))
                Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
        }
    }
}
