using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommonServiceLocator;
using ElneRex.ViewModels;
using Fenberia.Data;
using Fenberia.Data.Enums;
using Fenberia.Data.Models;
using GameInfoService;

namespace ElneRex
{
    /// <summary>
    /// What the region controllers and the profile view ask of the launcher's service layer.
    /// </summary>
    public partial class LauncherService : ILauncherService
    {
        public event EventHandler LauncherReady;

        /// <summary>The region the command line chose; null when it chose none.</summary>
        public ServiceRegion GetServiceRegion()
        {
            return ServiceRegion;
        }

        public PublishContinentData GetPublishContinent()
        {
            return SelectedPublishingContinent;
        }

        /// <summary>The signed-in account's roles, as the launcher's service provider reads them.</summary>
        public Task<IEnumerable<MyRoles>> GetMyRolesAsync()
        {
            return ServiceLocator.Current.GetInstance<ILauncherServiceProvider>().GetLauncherRolesAsync();
        }

        public IList<GameGroup> GetGameGroups(Func<GameGroup, bool> filter)
        {
            Helpers.GameCatalogLoader.LoadShippedGroups();
            return GameInfoManager.Instance.GetGameGroupsAsync(false, default(GameGroupFilter)).GetAwaiter().GetResult().Where(filter).ToList();
        }
    }
}
