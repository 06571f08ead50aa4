/*
 * Runs the application's boot sequence. When a registry flag is missing, it logs, shows an alert,
 * runs an update and shuts down. Otherwise it checks pending sign-in, configures CefSharp,
 * initializes the game information service, and then awaits the update and startup checks before
 * continuing. An exception from those checks or from the continuation is logged and shown in an
 * alert before shutdown.
 */
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using System;

namespace ElneRex
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App
    {

        private async void BootApp()
        {
            #region bootstrap
            Logger.Info("BootApp started");
            if (!IsRegistryFlagSet())
            {
                Logger.Info("Registry flag not set");
                LogService.LogDoctorMessage("MaintenanceError");
                ShowSecondaryAlertWindow();
                ChooseAndRunUpdate();
                Current.Shutdown();
                // The return is needed because Shutdown does not leave this method, so without it
                // the boot would carry on.
                return;
            }

            #region Googleplus client code for support
            SigninCheckForPendingAuth.Check();
            #endregion

            ConfigureCefSharp();

            // init game information service
            var provider = new GameInfoService.ServiceProviders.US4GameInfoProvider();
            GameInfoService.GameInfoServiceManager.Instance.Init(provider);
            #endregion

            try
            {
                // The startup checks run only when the update checks return true. If either
                // returns false, the app shuts down and ContinueStartup is skipped.
                if (!await RunUpdateChecksAsync() || !await RunStartupChecksAsync())
                {
                    Current.Shutdown();
                    return;
                }

                ContinueStartup();
            }
            catch (Exception e)
            {
                Logger.Error(e);
                var alert = new Fenberia.Controls.AlertWindow();
                alert.Title = LocalizationManager.Strings.ErrorTitle;
                alert.Message = LocalizationManager.Strings.PleaseSendLogs;
                alert.ErrorDetails.SetException(e, null);
                alert.ShowDialog();
                Current.Shutdown();
            }
        }
    }
}
