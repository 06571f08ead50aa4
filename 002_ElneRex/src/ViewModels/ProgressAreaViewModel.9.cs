using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core;
using Fenberia.Data;
using ElneRex.Enums;
using ElneRex.Helpers;
using ElneRex.Settings;

namespace ElneRex.ViewModels
{
    public partial class ProgressAreaViewModel : LauncherViewModelBase
    {
        private async void SelectGeolocatedRegion()
        {
            var context = new RegionContext();
            context.ViewModel = this;

            // Leaves RegionArea unchanged when there are fewer regions than the threshold read
            // from resources.
            if (NPData.Game.GameRegions.Count < ResourceReader.ReadInt32(16912))
                return;

            IList<GameRegionSetting> regionSettings = RegionAreaSelectionHelper.GetGameRegionDisplays();
            // With no display list, the held RegionSetting is used directly instead of a match.
            context.SelectedRegion = regionSettings == null
                ? InstanceHolder148.RegionSetting
                : regionSettings.FirstOrDefault(context.MatchesRegionSetting);

            if (context.SelectedRegion != null)
            {
                var regionAreaByName = NPData.Game.GameRegions.FirstOrDefault(context.MatchesGameRegion);

                if (regionAreaByName != null)
                {
                    NPData.Game.RegionArea = regionAreaByName;
                    // A saved setting that names a known region wins, so the geolocation request
                    // is skipped.
                    return;
                }
            }

            var geoResponse = await NPService.Instance.GeolocationAsync();
            context.GeolocationInfo = geoResponse;

            var regionAreaByGeo = NPData.Game.GameRegions.FirstOrDefault(context.IsGeolocatedRegion);

            // Falls back to the first region when no region matches the geolocation; throws if
            // GameRegions is empty, which the count check only rules out when the threshold is at
            // least one.
            NPData.Game.RegionArea = regionAreaByGeo ?? NPData.Game.GameRegions.First();
        }

        private async void ConfirmUpdateStatus()
        {
            // A null result (dialog dismissed) never equals the bool on the right, so nothing is
            // reset.
            bool? result = await Singletons.Instance.DialogService.ShowConfirmAsync(null, ViewHolder.CurrentView);

            if (result == (ResourceReader.ReadInt32(16944) != 0))
            {
                MainButtonStatus = (MainButtonStatus)ResourceReader.ReadInt32(16948);
                NPData.Game.UpdateProgress.Reset();

                try
                {
                    await UpdateStatusAsync();
                }
                catch (Exception ex)
                {
                    NPLog.Instance.LogError(ex);
                    // Errors are logged before rethrowing; in this async void method the rethrow
                    // reaches the synchronization context.
                    throw ex;
                }
            }
        }

        async Task ExecuteVerifyAsync()
        {
            if (UpdaterStatus == default(UpdaterStatus) || (int)UpdaterStatus == ResourceReader.ReadInt32(16972))
            {
                CancelVerify.Invoke();
                MainButtonStatus = (MainButtonStatus)ResourceReader.ReadInt32(16976);
            }
        }
    }
}
