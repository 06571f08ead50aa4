/*
 * Adapts the NCS controller to the BRILELIN region. The Other continent counts as no selection.
 * Game groups are filtered by the launcher's current publish continent instead of by the user's
 * roles. The in-house check reads an app flag and does not fetch roles.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElneRex.ViewModels;
using Fenberia.Data;
using Fenberia.Data.Enums;

namespace ElneRex.ServiceRegionControllers
{
    public class BRILELINController : NCSController
    {
        public BRILELINController(ILauncherServiceProvider launcherServiceProvider) : base(launcherServiceProvider)
        {
        }

        /// <summary>
        /// As in the base, null counts as no selection, and here the Other continent also counts as no
        /// selection.
        /// </summary>
        public override bool GetHasSelectPublishContinent(Fenberia.Data.Models.PublishContinentData selectedContinent)
        {
            return selectedContinent != null && selectedContinent.PublishContinent != PublishContinent.Other;
        }

        public override async Task<IList<GameGroup>> ReloadGameGroupAsync()
        {
            try
            {
                PublishContinent continent = LauncherServiceProvider.LauncherService.GetPublishContinent().PublishContinent;
                // Keeps only BRILELIN groups that hold at least one game published to the current
                // continent. A BRILELIN group whose games are all on other continents is dropped.
                return LauncherServiceProvider.LauncherService.GetGameGroups(gg => gg.ServiceRegion == ServiceRegion.BRILELIN && gg.GameList.Any(g => g.PublishContinent == continent));
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override Task<bool> GetHasInHouseRole()
        {
            // Wraps App.IsInHouse in an already completed task, so no role lookup happens.
            return Task.FromResult(App.IsInHouse);
        }
    }
}
