/*
 * Runs the launcher's startup self-update check. It stops early unless auto-update is allowed, and
 * it exits the launcher after an error dialog when no launcher is returned. It also exits after an
 * alert when the maintenance result has status 1. Otherwise an update handler decides whether an
 * update is needed; if so, the refresh timer is stopped, an in-progress code is broadcast, and the
 * user picks between updating and exiting.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Threading;
using System.Windows;
using Fenberia.Controls;
using GameUpdateService.Updaters;
using ElneRex.Models.MPlayer;
using Fenberia.Data;
using Fenberia.Data.Models.NPData;

namespace ElneRex.ViewModels
{
    public partial class LauncherServiceLocator : GalaSoft.MvvmLight.ViewModelBase, ILauncherServiceProvider
    {
        /// <summary>
        /// Declared async void, so callers cannot await it; every early exit calls
        /// ExitLauncher(true) before returning.
        /// </summary>
        public async void InitializeLauncherAsync()
        {
            if (!CanAutoUpdate())
                return;

            var launcher = await GetLauncherAsync();

            if (launcher == null)
            {
                AlertWindow alertWindow = new AlertWindow();
                alertWindow.Title = LauncherLocalization.ErrorTitle;
                alertWindow.Message = LauncherLocalization.ErrorMessage;
                alertWindow.ShowDialog();
                ExitLauncher(true);
                return;
            }

            NPPolicyMaintenanceResult _npPolicyMaintenanceResult = await NPPolicyMaintenanceAsync();
            // A null maintenance result skips this exit and goes on to the update check.
            if (_npPolicyMaintenanceResult != null && (int)_npPolicyMaintenanceResult.maintenanceStatus == 1)
            {
                await PopupHelper.ShowAlertAsync(LauncherLocalization.MaintenanceTitle, LauncherLocalization.MaintenanceMessage);
                ExitLauncher(true);
                return;
            }

            var selfUpdateHandler = new US4SelfUpdateHandler(launcher, GetSelfUpdateEndPoint(), RCUEndPoints.US4MapURL);
            bool skipUpdate = selfUpdateHandler.NeedsUpdate(launcher);
            if (skipUpdate)
            {
                // The timer may be unset, so it is only stopped when present.
                if (refreshTimer != null) refreshTimer.Stop();
                Messenger.Default.Send(StartGameResponseCodes.LauncherSelfUpdateInProgress);
                string message = string.Empty;

                // The inspection check only picks the message text; the other labels passed to the
                // prompt stay the same.
                if (PolicyMaintenanceHelper.IsUnderInspection(_npPolicyMaintenanceResult))
                {
                    message = LauncherLocalization.Message;
                }
                else
                {
                    message = LauncherLocalization.Label54;
                }

                ConfirmWindowResult windowResult = await ShowSelfUpdateAlertAsync(message, LauncherLocalization.Label53, LauncherLocalization.Label55,
                    isEmulatingUpdatePossible: true, isNeltaConfigurationRequired: false,
                    isGuardiumConfigurationRequired: false);
                // Any result other than Continue or Exit leaves the launcher running with no
                // update.
                switch (windowResult)
                {
                    case ConfirmWindowResult.Continue:
                        // skipUpdate is always true inside this branch.
                        await selfUpdateHandler.UpdateSelfAsync(skipUpdate);
                        break;
                    case ConfirmWindowResult.Exit:
                        ExitLauncher(true);
                        break;
                }
            }
        }
    }
}
