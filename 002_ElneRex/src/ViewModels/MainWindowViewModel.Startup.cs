/*
 * Starts the main window view model when it loads: it resets state from the saved settings,
 * registers its message handlers, starts app setup, and navigates to the start page. It then
 * publishes its commands to other views by name through the messenger. Once setup finishes, it
 * starts follow-up tasks without waiting for them. The remaining helpers back those commands and
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Fenberia.Data;
using Fenberia.Data.Models;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using MPlayerAgentRemoteNet;
using ElneRex.Messaging;
using ElneRex.Properties;
using ElneRex.Utility;

namespace ElneRex.ViewModels
{
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// Any nonzero stored setting counts as on, so 2 sets IsSoundOn just as 1 does.
        /// </summary>
        private void ResetState()
        {
            backgroundImageSource = "";
            _SetProperty("LastError", "");
            _SetProperty("IsUserFullScreen", Properties.Settings.Default.UserFullScreen != 0);
            _SetProperty("IsSoundOn", Properties.Settings.Default.SoundOn != 0);
        }

        /// <summary>
        /// Being async void, this returns nothing awaitable, so an exception such as the timeout
        /// below is not handed back to its caller.
        /// </summary>
        protected override async void OnLoaded()
        {
            ResetState();
            _SetProperty("IsTextLarge", Properties.Settings.Default.TextLargeMode != 0);
            MessengerInstance.Register<CommonData>(this, HandleCommonData);
            // Every string sent through this messenger reaches FilterAndStartGame.
            MessengerInstance.Register<string>(this, FilterAndStartGame);
            MessengerInstance.Register<OpenSecondaryDashboardMessage>(this, OnOpenSecondaryDashboard);
            MessengerInstance.Register<StartGame>(this, OnStartGameMessage);
            // SetupAppAsync sets the launcher before its first await, so the start page below is
            // the launcher's; the game list and the agent link wait for the games it loads.
            Task setup = SetupAppAsync();
            // NavigateAsync runs on the thread pool while this thread blocks for at most ten
            // seconds; a fault inside it makes Wait throw instead.
            if (!Task.Run(() => NavigateAsync()).Wait(TimeSpan.FromSeconds(10))) throw new InvalidOperationException("The default runtime is out of order.");
            // Receivers of KeyValuePair<string, ICommand> messages tell the commands apart by key.
            // Several keys share the refresh, retry or cancel action and differ only in their
            // can-execute check; a RelayCommand built without one is always enabled.
            MessengerInstance.Send(new KeyValuePair<string, ICommand>("OpenTermsOfServicePopup", new RelayCommand(() => RefreshAsync())));
            MessengerInstance.Send(new KeyValuePair<string, ICommand>("ManualSoundCommand", new RelayCommand(GetRefreshAction(), CanUpdate)));
            MessengerInstance.Send(new KeyValuePair<string, ICommand>("ManualSoundStopCommand", new RelayCommand(GetRetryAction(), IsWindowMaximized)));
            MessengerInstance.Send(new KeyValuePair<string, ICommand>("SimpleRegisterCommand", new RelayCommand(InitializeAsync2, CanExecuteCommand)));
            MessengerInstance.Send(new KeyValuePair<string, ICommand>("HelpMenuCommand", new RelayCommand(GetRefreshAction(), CanExecuteCommand)));
            MessengerInstance.Send(new KeyValuePair<string, ICommand>("SecondaryDashboardCommand", new RelayCommand(GetRetryAction(), CanExecuteCommand)));
            MessengerInstance.Send(new KeyValuePair<string, ICommand>("RebootSoundCommand", new RelayCommand(GetRefreshAction(), CanExecuteCommand)));
            MessengerInstance.Send(new KeyValuePair<string, ICommand>("OpenHelpCenterCommand", new RelayCommand(GetRetryAction())));
            // Enabled only while downloadState is zero.
            MessengerInstance.Send(new KeyValuePair<string, ICommand>("ShowDirectChannelCommand", new RelayCommand(OnPlayRequested, IsIdle)));
            MessengerInstance.Send(new KeyValuePair<string, ICommand>("CancelCommand", new RelayCommand(GetCancelAction(), CanExecuteCommand)));
            MessengerInstance.Send(new KeyValuePair<string, ICommand>("ForceCancelCommand", new RelayCommand(GetCancelAction())));
            // Faults from SetupAppAsync surface here, after navigation and the command messages.
            await setup;
            // These three tasks are started without being awaited, so their exceptions are not
            // observed here.
            WaitForReadyAsync();
            RefreshGameListAsync();
            StartBackgroundWorkAsync();
        }

        private Task StartBackgroundWorkAsync()
        {
            // LogAppStartCompleted runs on the thread pool, off the calling thread.
            return Task.Run(LogAppStartCompleted);
        }

        /// <summary>
        /// Reads the Windows ProductName value under HKLM and returns it as text, or "0" when it
        /// can't be read.
        /// </summary>
        private string GetInstallPath()
        {
            var subKeyName = "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion";
            var value = "0";

            try
            {
                // The 64-bit registry view is used so that a 32-bit process doesn't read the
                // redirected 32-bit copy of this key.
                using (var regKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64).OpenSubKey(subKeyName))
                {
                    // A missing key or value leaves value at "0"; otherwise the stored value is
                    // returned as text.
                    if (regKey != null) value = regKey.GetValue("ProductName")?.ToString() ?? value;
                    return value;
                }
            }
            catch
            {
                // Any failure while reading returns the "0" fallback.
                return value;
            }
        }

        private Task RefreshGameListAsync()
        {
            return Task.Run(SetGameUpdateStatusAsync);
        }

        private void OnStartGameMessage(StartGame message)
        {
            // All groups are flattened and the first game with a matching AppId wins; for groups
            // {1, 2} and {2}, AppId 2 picks the first group's game. With no match, OnStartGame
            // receives null.
            OnStartGame(GameGroups.SelectMany(g => g.Games).FirstOrDefault(g => g.AppId == message.AppId));
        }

        private void OnOpenSecondaryDashboard(OpenSecondaryDashboardMessage msg)
        {
            // The message's contents are ignored; UpdateAllowBuffToon runs at once on the UI
            // thread, or is queued there from any other thread.
            DispatcherHelper.CheckBeginInvokeOnUI(UpdateAllowBuffToon);
        }

        private bool IsIdle()
        {
            return downloadState == 0;
        }

        /// <summary>Sets the property of this name, where this view model has one.</summary>
        private void _SetProperty(string propertyName, object value)
        {
            // The lookup uses the runtime type and matches only public properties; a value of the
            // wrong type makes SetValue throw.
            GetType().GetProperty(propertyName)?.SetValue(this, value);
        }

        /// <summary>Game updates may start while no game work is running.</summary>
        private bool CanUpdate()
        {
            return !Helpers.GameWorkManager.Instance.IsWorking;
        }

        private bool CanExecuteCommand()
        {
            // Several commands share this check, so all of them are disabled together while IsBusy
            // is true.
            return !IsBusy;
        }
    }
}
