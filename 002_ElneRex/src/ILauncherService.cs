using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Fenberia.Data;
using Fenberia.Data.Enums;
using Fenberia.Data.Models;

namespace ElneRex
{
    /// <summary>
    /// The launcher's service layer as the profile view and the region controllers use it.
    /// </summary>
    public interface ILauncherService
    {
        ServiceRegion ServiceRegion { get; }

        /// <summary>Raised once the launcher's data is in.</summary>
        event EventHandler LauncherReady;

        Task<Launcher> GetLauncherAsync();

        ServiceRegion GetServiceRegion();

        PublishContinentData GetPublishContinent();

        Task<IEnumerable<MyRoles>> GetMyRolesAsync();

        /// <summary>The game-info service's groups that pass the filter.</summary>
        IList<GameGroup> GetGameGroups(Func<GameGroup, bool> filter);
    }
}
