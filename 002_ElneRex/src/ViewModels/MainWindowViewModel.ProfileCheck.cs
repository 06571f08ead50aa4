/*
 * Runs the launcher's start-up profile check. It fetches the user profile through the service
 * locator, and HandleProfileAsync lets the NCS region or a non-null result pass. Otherwise it
 * shows a localized alert and stops. After passing, SyncProfileAsync records whether a profile was
 * actually present.
 */
using System.Threading.Tasks;
using Fenberia.Data;
using Fenberia.Data.Models.NPData;
using Core;
using ElneRex.Helpers;

#pragma warning disable 4014

namespace ElneRex.ViewModels
{
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// Returns false only when the result is null outside NCS, after the alert has been
        /// awaited; otherwise true.
        /// </summary>
        private async Task<bool> CheckUserProfileAsync()
        {
            var npProfileResult = await LauncherServiceLocatorReader.Invoke().GetUserProfileAsync();
            if (!await HandleProfileAsync(npProfileResult))
            {
                return false;
            }
            return await SyncProfileAsync(npProfileResult);
        }

        private async Task<bool> HandleProfileAsync(GetUserProfileResult npProfileResult)
        {
            // NCS passes even with a null result, so SyncProfileAsync must use the
            // null-conditional.
            if (LauncherServiceLocatorReader.Invoke().GetServiceRegion() == ServiceRegions.NCS)
            {
                return true;
            }
            if (npProfileResult != null)
            {
                return true;
            }
            string message = LocalizationManager.Strings.ProfileLoadFailedMessage;
            await PopupHelper.ShowAlert(message);
            return false;
        }

        /// <summary>
        /// Keeps whether a profile came back; a missing one (the NCS region skips the check) does
        /// not stop the start.
        /// </summary>
        private Task<bool> SyncProfileAsync(GetUserProfileResult npProfileResult)
        {
            isProfileLoaded = npProfileResult?.Profile != null;
            return Task.FromResult(true);
        }
    }
}
