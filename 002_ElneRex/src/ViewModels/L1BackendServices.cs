using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommonServiceLocator;
using Fenberia.Data;

namespace ElneRex.ViewModels
{
    /// <summary>
    /// What the game selection window asks of the launcher: the game groups on offer, and
    /// whether the window already handled the last key press.
    /// </summary>
    public class L1BackendServices
    {
        public static L1BackendServices Instance { get; } = new L1BackendServices();

        public bool IsKeyDownHandled { get; set; }

        /// <summary>The launcher's game groups, as its service provider lists them.</summary>
        public Task<IList<GameGroup>> GetGameInfoAsync(bool needRefresh, Predicate<Game> gamefilter)
        {
            return ServiceLocator.Current.GetInstance<ILauncherServiceProvider>().GetGameGroupAsync(needRefresh, gamefilter);
        }
    }

    /// <summary>
    /// Messenger tokens of the game selection window.
    /// </summary>
    public static class MessageExtensions
    {
        public const string StopMaintenanceInfoService = "StopMaintenanceInfoService";
    }
}
