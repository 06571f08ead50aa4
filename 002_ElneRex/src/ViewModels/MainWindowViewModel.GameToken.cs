/*
 * Gets a game launch token from the launcher service and reports an internet cafe charge mode.
 * Under the NCS region, a first token reply that carries a secondary key leads to a device check,
 * then secondary verification and a second token request. Each failure path writes a response code
 * to the shared MPlayerAgentManager instance and returns an empty string.
 */
using GalaSoft.MvvmLight.CommandWpf;
using Fenberia.Data;
using Fenberia.Data.Common;
using Fenberia.Data.Enums;
using Fenberia.Data.Models.NPData;
using GameUpdateService;
using MvvmDialogs;
using Newtonsoft.Json;
using NP.Sdk;
using AldeNo;
using ElneRex.Models;
using ElneRex.Models.MPlayer;
using ElneRex.Services;
using ElneRex.Views;
using System;
using System.Threading.Tasks;
using Core;
using ElneRex.Helpers;
using ElneRex.MPlayerAgent;

namespace ElneRex.ViewModels
{
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        private static async Task ReportInternetCafeChargeMode(int cafeId)
        {
            // Sends the cafe id to the launcher service; the result is only logged alongside the
            // id, never returned.
            var result = await LauncherServiceLocatorReader.Invoke().SetInternetCafeChargeAsync(cafeId);

            Logger.Instance.Info(string.Format("InternetCafeChargeModeDurationReport ({0}): {1}", cafeId, result));
        }

        private async Task<string> GetGameToken(Game game)
        {
            // Starts empty so that the error branch at the end still returns an empty string.
            var authToken = string.Empty;
            // This first request passes an empty secondary key, and its reply picks which branch
            // runs.
            var tokenResult = await LauncherServiceLocatorReader.Invoke().GetTokenAsync(game.AppId, "");

            if (LauncherServiceLocatorReader.Invoke().GetServiceRegion().Equals(ServiceRegions.NCS) && tokenResult?.SecondaryAuthKey != null)
            {
                try
                {
                    // A usable but unregistered device stops the launch: state is reset on a
                    // thread-pool task before returning empty.
                    if (await CanUseDeviceAuthAsync() && !await IsDeviceRegisteredAsync())
                    {
                        MPlayerAgentManager.Instance.StartGameResponseCode = StartGameResponseCodes.SecondaryAuthDeviceUnRegistered;
                        await Task.Run(new Action(ResetState));
                        return string.Empty;
                    }
                }
                catch (Exception ex)
                {
                    // A failed session check is logged and recorded as Undefined, but the
                    // launch still goes on to secondary sign-in; only the expired-session branch
                    // above stops it.
                    MPlayerAgentManager.Instance.StartGameResponseCode = StartGameResponseCodes.Undefined;
                    Logger.Instance.Error(ex);
                }

                // Parameters are saved before verification, so they are stored even when
                // verification then fails.
                SaveGameLaunchParameters(game);

                if (!await VerifySecondaryAuthAsync(tokenResult.SecondaryAuthKey))
                {
                    return string.Empty;
                }

                // The request is repeated with the secondary key; a null reply or empty code both
                // count as a service error.
                var gameToken = (await LauncherServiceLocatorReader.Invoke().GetTokenAsync(game.AppId, tokenResult.SecondaryAuthKey))?.Code;
                if (string.IsNullOrEmpty(gameToken))
                {
                    MPlayerAgentManager.Instance.StartGameResponseCode = StartGameResponseCodes.LauncherServiceError;
                    return string.Empty;
                }

                authToken = gameToken;
            }
            else if (tokenResult?.Code != null)
            {
                authToken = tokenResult?.Code ?? string.Empty;
            }
            else
            {
                // Reached when neither branch above applies, so an error popup shows the service's
                // last error code and authToken stays empty.
                MPlayerAgentManager.Instance.StartGameResponseCode = StartGameResponseCodes.AccountStatusUnknown;
                var lastError = LauncherServiceLocatorReader.Invoke().LastError;
                await PopupHelper.ShowErrorPopup(NCLauncherError.NoPermission, lastError?.ErrorCode.ToString(), true, ViewHolder.CurrentView);
            }

            return authToken;
        }
    }
}
