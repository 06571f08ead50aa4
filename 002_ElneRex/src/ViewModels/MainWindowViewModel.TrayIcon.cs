using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace ElneRex.ViewModels
{
    /// <summary>
    /// Main window view model
    /// </summary>
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        private void InitializeTrayIcon()
        {
            // Repeated calls return here, so only one tray icon is ever created and its handlers
            // are attached once.
            if (trayIcon != null)
                return;
            // The icon file is resolved against the application base directory, so a missing file
            // throws during construction before any handler is attached.
            trayIcon = new NotifyIcon
            {
                ContextMenuStrip = new ContextMenuStrip
                {
                    Items =
                    {
                        new ToolStripMenuItem("show", null, OnExitMenuClick),
                        new ToolStripMenuItem("hide", null, OnAutoStartClick)
                    }
                },
                Icon = new Icon(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Resources\nabi_favicon.ico")),
                Visible = true,
                Text = "My Application"
            };

            // Double-clicking routes to the same handler as the first menu entry.
            trayIcon.DoubleClick += OnTrayIconClick;
            trayIcon.ShowBalloonTip(3000, "You're running in a hidden mode", "To show the window go to gui mode", ToolTipIcon.Info);

            foreach (var window in System.Windows.Application.Current.Windows.OfType<Window>())
            {
                // This is an exact match on the runtime type name, so renaming that class makes it
                // shown too.
                if (window.GetType().Name != "HiddenModeView")
                {
                    window.Show();
                }
            }
        }

        private void OnTrayIconClick(object sender, EventArgs e)
        {
            OnExitMenuClick(sender, e);
        }

        private void OnAutoStartClick(object sender, EventArgs e)
        {
        }

        private void OnExitMenuClick(object sender, EventArgs e)
        {
            ExitApplication();
        }

        private void ExitApplication()
        {
            DetachTrayMenu();
        }
    }
}
