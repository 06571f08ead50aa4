using GalaSoft.MvvmLight.CommandWpf;
using Fenberia.Data;
using Fenberia.Data.Common;
using Fenberia.Data.Enums;
using Fenberia.Data.Models.NPData;
using GameInfo;
using GameUpdateService;
using MPlayer.Contracts;
using MPlayer.Contracts.Common;
using MPlayer.Contracts.ContractObjects.NGUpdater;
using MPlayer.Contracts.Events;
using MPlayer.Contracts.ServiceRetvals;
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
using NCDevice.NCDeviceCommunication;

namespace ElneRex.ViewModels
{
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        private static async Task ReportInternetCafeChargeMode(int cafeId)
        {
            var result = await OnlineService.Instance.InternetCafeChargeModeDurationReport(cafeId);

            NCLogger.Instance.Info(string.Format("InternetCafeChargeModeDurationReport ({0}): {1}", cafeId, result));
        }

        /// <summary>
        /// Returns an empty string on every failure path, so callers must treat empty as "do not
        /// start". In the NCS region, secondary sign-in takes over whenever a SecondaryAuthKey is
        /// present, even if a Code was also returned.
        /// </summary>
        private async Task<string> GetGameToken(Game game)
        {
            var authToken = string.Empty;
            var tokenResult = await OnlineService.Instance.GetNewGameToken(game.Pid, "");

            if (OnlineService.Instance.ServerAddress.Equals(ServiceRegions.NCS) && tokenResult?.SecondaryAuthKey != null)
            {
                try
                {
                    // Ends the launch only when the first check returns true and the retry returns
                    // false; any other pair of results continues.
                    if (await ValidateSessionAsync() && !await ValidateSessionRetryAsync())
                    {
                        LaunchStats.Instance.StartGameResponseCode = StartGameResponseCodes.SessionExpired;
                        await Task.Run(new Action(InvokeDynamicSetters));
                        return string.Empty;
                    }
                }
                catch (Exception ex)
                {
                    // A failed session check is logged and recorded as UnknownError, but the
                    // launch still goes on to secondary sign-in; only the expired-session branch
                    // above stops it.
                    LaunchStats.Instance.StartGameResponseCode = StartGameResponseCodes.UnknownError;
                    NCLogger.Instance.Error(ex);
                }

                // The launch parameters are saved before secondary sign-in, so they are stored
                // even when verification or the token read fails.
                SaveGameLaunchParameters(game);

                // No response code is set here; the verification step alone reports why it failed.
                if (!await VerifySecondaryAuthAsync(tokenResult.SecondaryAuthKey))
                {
                    return string.Empty;
                }

                var gameToken = await ReadGameTokenAsync(game, tokenResult.SecondaryAuthKey);
                if (string.IsNullOrEmpty(gameToken))
                {
                    LaunchStats.Instance.StartGameResponseCode = StartGameResponseCodes.GameTokenNotFound;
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
                // Reached when the token call returned null or carried no Code.
                LaunchStats.Instance.StartGameResponseCode = StartGameResponseCodes.NoPermission;
                var lastError = OnlineService.Instance.LastError;
                await UiHelper.ShowErrorDialog(NCLauncherError.NoPermission, lastError?.ErrorCode.ToString(), true, UiHelper.CurrentView);
            }

            return authToken;
        }
    }
}
