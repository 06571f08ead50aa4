using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using AldeNo;
using CommonServiceLocator;
using Fenberia.Controls;
using Fenberia.Data;
using Fenberia.Infrastructure;
using GalaSoft.MvvmLight;
using GameUpdateService.Updaters;
using SelfUpdater.Settings;

namespace SelfUpdater.ViewModel
{
    /// <summary>
    /// The dialog's view model: Start brings the launcher's files to the new version through the
    /// US4 update service, then restarts the launcher and ends the SelfUpdater.
    /// </summary>
    public class SelfUpdaterViewModel : ViewModelBase
    {
        private int _progress;
        private string _state;

        public int Progress
        {
            get { return _progress; }
            set { Set(ref _progress, value); }
        }

        public string State
        {
            get { return _state; }
            set { Set(ref _state, value); }
        }

        public async void Start(string path)
        {
            Logger.Instance.Info($"Self update of {path}");
            State = "Updating the launcher...";
            var handler = new US4SelfUpdateHandler(new Launcher { Id = AppArgs.Instance.LauncherId }, AppArgs.Instance.LUpdateAddress, null);
            handler.ProgressChanged += progress => Progress = progress;

            // The launcher that started this update ends right after; its files stay locked until it has.
            await Task.Run(() =>
            {
                foreach (var launcher in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(US4SelfUpdateHandler.LauncherFileName)))
                    launcher.WaitForExit();
            });
            bool updated = await handler.UpdateAsync(path);
            AppInsights.TrackPageView(updated ? "SelfUpdate Completed" : "SelfUpdate Failed");
            if (updated)
            {
                Progress = 100;
                State = "The launcher is up to date.";
            }
            else
            {
                State = "The launcher could not be updated.";
                ServiceLocator.Current.GetInstance<AlertWindow>().ShowDialog(State);
            }

            RestartLauncher(path);
            Application.Current.Shutdown();
        }

        private static void RestartLauncher(string path)
        {
            try
            {
                Process.Start(new ProcessStartInfo(Path.Combine(path, US4SelfUpdateHandler.LauncherFileName),
                    $"/ServiceRegion:{AppArgs.Instance.ServiceRegion} /ServiceNetwork:{AppArgs.Instance.ServiceNetwork} /AllowMultiLauncher")
                {
                    UseShellExecute = false,
                    WorkingDirectory = path
                });
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }
        }
    }
}
