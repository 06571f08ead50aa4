/*
 * Picks the play server for the launcher's progress area, confirms and re-runs an updater status
 * reset, and stops an active file check. A server is chosen first by the saved region setting,
 * then by the geolocated country code, and otherwise the first server is used. RegionContext holds
 * the state that the matcher delegates passed to FirstOrDefault share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core;
using Fenberia.Data;
using ElneRex.Enums;
using ElneRex.Helpers;
using ElneRex.Settings;
using AldeNo;
using Fenberia.Controls;
using Fenberia.Data.Models;
using Fenberia.Data.Models.NPData;

namespace ElneRex.ViewModels
{
    public partial class ProgressAreaViewModel : LauncherViewModelBase
    {
        private async void SelectGeolocatedRegion()
        {
            var context = new RegionContext();
            context.ViewModel = this;

            // When the server count is below a threshold read from resources, the method returns
            // and the current selection stays as it is.
            if (PlayServers.Count < ResourceReader.ReadInt32(16912))
                return;

            IList<GameRegionSetting> regionSettings = AppSettings.GameRegionSettings;
            // A null settings list falls back to RegionSettingHolder; otherwise this takes the
            // first setting MatchesCurrentRegion accepts, or null if none matches.
            context.SelectedRegion = regionSettings == null
                ? RegionSettingHolder.RegionSetting
                : regionSettings.FirstOrDefault(context.MatchesRegionSetting);

            if (context.SelectedRegion != null)
            {
                var regionAreaByName = PlayServers.FirstOrDefault(context.MatchesGameRegion);

                if (regionAreaByName != null)
                {
                    SelectedPlayServer = regionAreaByName;
                    return;
                }
            }

            // Geolocation is fetched only when the saved-region path found no server.
            var geoResponse = await ((LauncherServiceLocator)GetService<ILauncherServiceProvider>()).GetGeolocationAsync();
            context.GeolocationInfo = geoResponse;

            var regionAreaByGeo = PlayServers.FirstOrDefault(context.IsGeolocatedRegion);

            // Falls back to the first server when no server's region matches the country code.
            SelectedPlayServer = regionAreaByGeo ?? PlayServers.First();
        }

        private async void ConfirmUpdateStatus()
        {
            // The reset runs when the answer (primary button or not) equals the hidden flag on the right.
            bool? result = await PopupHelper.ShowConfirmWindow(null, null, null) == ConfirmWindowResult.PrimaryButton;

            if (result == (ResourceReader.ReadInt32(16944) != 0))
            {
                // The button state is set before the reset and the refresh.
                CurrentButton = (MainButtonStatus)ResourceReader.ReadInt32(16948);
                GameUpdater.ResetStatus();

                try
                {
                    await UpdateStatusAsync();
                }
                catch (Exception ex)
                {
                    // The error is logged and then thrown again to the caller.
                    Logger.Instance.Error(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// The state the region matchers of SelectGeolocatedRegion share: the saved region setting
        /// and the geolocation answer.
        /// </summary>
        private sealed class RegionContext
        {
            public ProgressAreaViewModel ViewModel;
            public GameRegionSetting SelectedRegion;
            public GeolocationResponse GeolocationInfo;

            public bool MatchesRegionSetting(GameRegionSetting setting) => ViewModel.MatchesCurrentRegion(setting);

            public bool MatchesGameRegion(CommonData region) => region.TargetSite?.Region == SelectedRegion.GameRegionCode;

            /// <summary>
            /// The comparison ignores case, and a null response gives a null code, which matches
            /// only servers whose region is null.
            /// </summary>
            public bool IsGeolocatedRegion(CommonData region) => string.Equals(region.TargetSite?.Region, GeolocationInfo?.CountryCode, StringComparison.OrdinalIgnoreCase);
        }

        async Task ExecuteVerifyAsync()
        {
            // Acts only when the status is the default or equals a value read from resources.
            if (Status == default(UpdaterStatus) || (int)Status == ResourceReader.ReadInt32(16972))
            {
                CancelFileCheckCommand.Execute(null);
                CurrentButton = (MainButtonStatus)ResourceReader.ReadInt32(16976);
            }
        }
    }
}
