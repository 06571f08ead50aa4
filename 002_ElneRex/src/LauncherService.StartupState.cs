using System;
using System.Threading.Tasks;
using Fenberia.Data;
using Fenberia.Data.Models;

namespace ElneRex
{
    /// <summary>
    /// The start's state kept on the launcher's service layer: the region and server network the
    /// command line chose (set in App.OnStartup), and the game group the main window selected.
    /// </summary>
    public partial class LauncherService
    {
        public ServiceRegion ServiceRegion { get; set; }

        public ServiceNetworks ServerMode { get; set; }

        public GameGroup SelectedGameGroup { get; private set; }

        /// <summary>The publishing region the signed-in user chose; the settings window reads its language.</summary>
        public static PublishContinentData SelectedPublishingContinent { get; set; }

        public static LauncherSetting LauncherSetting => LauncherSetting.Instance;

        /// <summary>
        /// Raised with the failure when the session in use ends in an error.
        /// </summary>
        public event EventHandler<Exception> SessionChanged;

        public Task<Launcher> GetLauncherAsync()
        {
            return Task.FromResult(GetLauncherInfomation());
        }

        public void SetSelectedGameGroup(GameGroup gameGroup)
        {
            SelectedGameGroup = gameGroup;
        }

    }
}
