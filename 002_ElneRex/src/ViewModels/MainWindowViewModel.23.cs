using System.Threading.Tasks;
using Fenberia.Data;
using Fenberia.Data.Models.NPData;

#pragma warning disable 4014

namespace ElneRex.ViewModels
{
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// Returns true only when the profile check passes and the sync result is true; a failed
        /// check returns false before any sync is attempted.
        /// </summary>
        private async Task<bool> CheckUserProfileAsync()
        {
            var npProfileResult = await _npDataService.UserProfile();
            if (!await HandleProfileAsync(npProfileResult))
            {
                return false;
            }
            return await SyncProfileAsync(npProfileResult);
        }

        private async Task<bool> HandleProfileAsync(GetUserProfileResult npProfileResult)
        {
            // The NCS region skips the check, so a null result still reaches SyncProfileAsync
            // there.
            if (CurrentRegionCodeOnly == ServiceRegions.NCS)
            {
                return true;
            }
            if (npProfileResult != null)
            {
                return true;
            }
            // Shown only when no profile came back outside NCS.
            string message = LanguageResources.Current.ProfileLoadFailedMessage;
            await ShowErrorMessageAsync(message);
            return false;
        }
    }
}
