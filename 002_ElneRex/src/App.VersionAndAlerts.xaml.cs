/*
 * Part of the WPF application class that handles the app's lifecycle. An update dialog can be
 * shown without blocking, and closing it resumes startup through ContinueStartup. Shutdown saves
 * settings and releases resources before closing the main window. Two static helpers read this
 * executable's file version for display and for a user-agent string. The rest shows alert windows
 * and reads a flag from the local machine registry.
 */
using Core;
using AldeNo;
using ElneRex.Settings;
using System;
using System.Windows;
using System.Windows.Markup;
using Fenberia.Data;
using Fenberia.Infrastructure;
using System.Management;
using GalaSoft.MvvmLight.Messaging;
using CefSharp;
using GameUpdateService;
using CefSharp.WinForms;
using Fenberia.Controls;
using Microsoft.Win32;
using System.Diagnostics;
using ElneRex.Dialogs;
using ElneRex.Helpers;
using ElneRex.MPlayerAgent;

namespace ElneRex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Logs each time the application gains focus.
        /// </summary>
        private void App_Activated(object sender, EventArgs e)
        {
            Logger.Instance.Info(EmbeddedStrings.ReadString(5852));
        }

        private void App_Deactivated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The single point where startup resumes; UpdateDialog_Closed reaches it after the update
        /// dialog goes away.
        /// </summary>
        private void ContinueStartup()
        {
            Logger.Instance.Info(EmbeddedStrings.ReadString(5879));

            InitializeAsync();
        }

        /// <summary>
        /// Show does not block, so this method returns at once and startup resumes only in the
        /// Closed handler. The dialog's width comes from a resource value rather than its own
        /// layout.
        /// </summary>
        private void ShowUpdateDialog()
        {
            var updaterDialog = new UpdateLauncherDialog();

            updaterDialog.UpdatesNeeded = true;
            updaterDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Closing the dialog, for any reason, always leads to ContinueStartup and so to the
            // sign-in window.
            updaterDialog.Closed += UpdateDialog_Closed;
            updaterDialog.Width = ResourceReader.ReadDouble(1348);
            updaterDialog.Show();
        }

        private void UpdateDialog_Closed(object sender, EventArgs e)
        {
            ContinueStartup();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Logger.Instance.Info(EmbeddedStrings.ReadString(5914));
            Console.WriteLine(EmbeddedStrings.ReadString(5914));
            // Settings are saved, this launcher's presence is released and the agent is turned
            // off before the main window is closed.
            ElneRex.Properties.Settings.Default.Save();
            LauncherPresence.Clear();
            MPlayerAgentManager.Instance.ExitAgent();

            // MainWindow can be null if startup never created one, so Close is skipped in that
            // case.
            Window mainWindow = MainWindow;
            if (mainWindow == null)
            {
                return;
            }

            mainWindow.Close();
        }

        public static string GetVersionString()
        {
            string versionString;

            try
            {
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(
                        System.Reflection.Assembly.GetExecutingAssembly().Location);

                versionString = string.Format(EmbeddedStrings.ReadString(5941), 
                    versionInfo.FileMajorPart,
                    versionInfo.FileMinorPart, 
                    versionInfo.FileBuildPart,
                    versionInfo.FilePrivatePart);

            }
            catch (Exception p_Error)
            {
                Logger.Instance.Error(p_Error);
                return EmbeddedStrings.ReadString(5972);
            }

            return versionString;
        }

        public static string GetVersionStringForUserAgent()
        {
            string versionString = "";

            try
            {
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(
                        System.Reflection.Assembly.GetExecutingAssembly().Location);

                versionString = string.Format(EmbeddedStrings.ReadString(5983), 
                    versionInfo.FileMajorPart,
                    versionInfo.FileMinorPart);

            }
            catch (Exception p_Error)
            {
                Logger.Instance.Error(p_Error);
                return EmbeddedStrings.ReadString(5972);
            }

            return versionString;
        }

        private void ShowAlertWindow()
        {
            AlertWindow alert = new AlertWindow();
            alert.txtTitle.Text = Fenberia.Res.Strings.cbf87068a0eeb026e07a0bf9fc8229463;
            
            alert.txtDescription.Text = Fenberia.Res.Strings.c76ad89a77f6123ba383a48e58aefc596;

            // ShowDialog blocks until the alert closes. Its result is ignored, so the setting is
            // written however the window was dismissed.
            bool? result = alert.ShowDialog();

            AppSettings.SetSetting("IsAlertShown", ResourceReader.ReadInt32(1416) != 0);
        }

        /// <summary>
        /// There are three outcomes. If the key exists, the value is compared with a resource
        /// number. If the key is missing, a second resource number decides. Any exception yields a
        /// third.
        /// </summary>
        private bool IsRegistryFlagSet()
        {
            try
            {
                RegistryKey localKey = Registry.LocalMachine.OpenSubKey(EmbeddedStrings.ReadString(6021));

                if (localKey != null)
                {
                    // The cast throws if the value is absent or is not a DWORD, which sends
                    // control to the catch branch.
                    return (int)localKey.GetValue(EmbeddedStrings.ReadString(6126)) == ResourceReader.ReadInt32(1420);
                }
            }
            catch (Exception p_Error)
            {
                Logger.Instance.Error(p_Error);
                return ResourceReader.ReadInt32(1424) != 0;
            }

            return ResourceReader.ReadInt32(1428) != 0;
        }

        /// <summary>
        /// Shows the same kind of alert with different texts and records no setting afterward.
        /// </summary>
        private void ShowSecondaryAlertWindow()
        {
            AlertWindow alert = new AlertWindow();
            alert.txtTitle.Text = Fenberia.Res.Strings.cbce1a31f31bcda6cbfeeb9325d8c57b7;
            alert.txtDescription.Text = Fenberia.Res.Strings.cacc437cb2c1d6ebcab8103aac1444181;

            bool? result = alert.ShowDialog();
        }
    }
}
