/*
 * Answers the launcher's region questions: whether a publish continent is selected, which game
 * groups to load, and whether the user is in-house. Loading game groups and the in-house check
 * both fetch the user's roles from the launcher service. When every role is Staff, the user sees
 * every group of the region. Otherwise the user sees only groups that contain a game of that same
 * region.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections;
using ElneRex.ViewModels;
using Fenberia.Data;
using Fenberia.Data.Enums;
using Fenberia.Data.Models;

namespace ElneRex.ServiceRegionControllers
{
    /// <summary>
    /// Region controller for NCS. BRILELINController derives from it and overrides each virtual member.
    /// </summary>
    public class  NCSController : IServiceRegionController
    {
        private readonly ILauncherServiceProvider _launcherServiceProvider;

        public NCSController(ILauncherServiceProvider launcherServiceProvider)
        {
            _launcherServiceProvider = launcherServiceProvider;
        }

        public ILauncherServiceProvider LauncherServiceProvider { get { return _launcherServiceProvider; } }

        public virtual bool GetHasSelectPublishContinent(PublishContinentData selectedContinent)
        {
            return selectedContinent != null;
        }

        public virtual async Task<IList<GameGroup>> ReloadGameGroupAsync()
        {
            try
            {
                ServiceRegion serviceRegion = _launcherServiceProvider.LauncherService.GetServiceRegion();
                // With no current region, NCS is used. Otherwise the current region drives both
                // the group filter and the game filter.
                if (serviceRegion == null)
                {
                    // All over an empty role list is true, so a user with no roles gets the
                    // unfiltered Staff view.
                    return (await _launcherServiceProvider.LauncherService.GetMyRolesAsync()).All(d => d == MyRoles.Staff) ? _launcherServiceProvider.LauncherService.GetGameGroups(gg => gg.ServiceRegion == ServiceRegion.NCS)
                        : _launcherServiceProvider.LauncherService.GetGameGroups(gg => gg.ServiceRegion == ServiceRegion.NCS && gg.GameList.Any(g => g.ServiceRegion == ServiceRegion.NCS));
                }
                else
                {
                    return (await _launcherServiceProvider.LauncherService.GetMyRolesAsync()).All(d => d == MyRoles.Staff) ? _launcherServiceProvider.LauncherService.GetGameGroups(gg => gg.ServiceRegion == serviceRegion)
                        : _launcherServiceProvider.LauncherService.GetGameGroups(gg => gg.ServiceRegion == serviceRegion && gg.GameList.Any(g => g.ServiceRegion == serviceRegion));
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public virtual async Task<bool> GetHasInHouseRole()
        {
            // This uses the same All test as the group loading, so it is true for an all-Staff
            // role list and also for an empty one.
            return (await _launcherServiceProvider.LauncherService.GetMyRolesAsync()).All(d => d == MyRoles.Staff);
        }
    }
}
