/*
 * Submits a secondary-auth code and waits for approval, and fetches subscription, geolocation and
 * internet-cafe charge data through the current service clients. The subscription and
 * internet-cafe helpers pass the NP client's last exception to HandleApiRequestFailed when a call
 * returns null, and still return that null. The secondary-auth wait relies on the isAuthenticating
 * and secAuthResult fields, which the code here only reads.
 */
using Fenberia.Data.Enums;
using NP.Sdk;
using System;
using System.Threading.Tasks;
using GameEnums = Fenberia.Data.Enums;
using NPData = Fenberia.Data.Models.NPData;
using PDR = Fenberia.Data.Models.NPData.SecondaryAuthApproveResult;

namespace ElneRex.ViewModels
{
	public partial class LauncherServiceLocator : GalaSoft.MvvmLight.ViewModelBase, ILauncherServiceProvider
	{
        /// <summary>
        /// Sends the code once, then waits in fixed gaps of
        /// TIMEGAP_FOR_RETRY_SECOND_AUTH_SIGNIN_SECONDS; with retryCount 3 it waits at most three
        /// gaps. Cancelling ct makes Task.Delay throw rather than return a result.
        /// </summary>
        private async Task<GameEnums.SecAuthResult> AttemptSecondaryAuthSubmission(string authCode, System.Threading.CancellationToken ct, int retryCount)
        {
            InitRetrySecondaryAuthSubmission();
            var secondaryAuthService = CommonServiceLocator.ServiceLocator.Current.GetInstance<Core.SecondaryAuthService>();

            PDR secAuthResponse = await secondaryAuthService.SendSecondaryAuthResult(authCode, new NPData.SecondaryAuthDetail() { SecondaryAuthType = (GameEnums.SecondaryAuthType)2 });

            if (secAuthResponse != null)
            {
                StartRefreshTimer(authCode);

                // The loop ends early only if isAuthenticating becomes true between delays; each
                // pass uses up one retry.
                while (retryCount > 0 && !isAuthenticating)
                {
                    var deferTask = System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(TIMEGAP_FOR_RETRY_SECOND_AUTH_SIGNIN_SECONDS), ct);
                    await deferTask;
                    retryCount--;
                }
            }
            else if (LastApiError != null && LastApiError.ErrorCode == (int)System.Net.HttpStatusCode.InternalServerError)
            {
                return GameEnums.SecAuthResult.INTERNAL_ERROR;
            }

            // No approval arrived before the retries ran out, so the submission has failed.
            if (!isAuthenticating && retryCount <= 0)
            {
                InitRetrySecondaryAuthSubmission();
                return GameEnums.SecAuthResult.INTERNAL_ERROR;
            }

            // Reached when authentication started or retries remain; the caller gets whatever
            // secAuthResult currently holds.
            return secAuthResult;
        }

        private async Task<NPData.GameSubscriptionResult> GetSubscriptionInfo(string gameCode)
        {
            var npClient = ServicesLocator.NpClientProvider.GetCurrentClient();
            var result = await npClient.GetGameSubscriptionResult(gameCode);
            if (result == null)
            {
                HandleApiRequestFailed(npClient.GetLastException());
            }

            return result;
        }

        private async Task<NPData.GeolocationResponse> GetGeolocationResponse()
        {
            var npClient = ServicesLocator.NpClientProvider.GetCurrentClient();
            var result = await npClient.GetGeolocation(ServicesLocator.SettingsInfoProvider.GetApiKey());
            return result;
        }

        private async Task<NPData.InternetCafeChargeResult> GetInternetCafeStatus(string npUsername, string tokenId)
        {
            var npClient = ServicesLocator.NpClientProvider.GetCurrentClient();
            // The charge status comes from the Reel integration client, but a failure is reported
            // with the NP client's last exception.
            var result = await ServicesLocator.ReelIntegrationProvider.GetCurrentClient().GetInternetCafeChargeStatus(npUsername, tokenId);
            if (result == null)
            {
                HandleApiRequestFailed(npClient.GetLastException());
            }

            return result;
        }

        private async Task<NPData.InternetCafeChargeModeResult> GetInternetCafeChargeMode(int InternetCagfeId)
        {
            var npClient = ServicesLocator.NpClientProvider.GetCurrentClient();
            var result = await ServicesLocator.ReelIntegrationProvider.GetCurrentClient().GetInternetCafeChargeMode(InternetCagfeId);
            if (result == null)
            {
                HandleApiRequestFailed(npClient.GetLastException());
            }

            return result;
        }
    }
}
