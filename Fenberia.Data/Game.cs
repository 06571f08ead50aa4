using System.Collections.Generic;
using Fenberia.Data.AppLanguages;

namespace Fenberia.Data
{
    /// <summary>
    /// A game the launcher installs and updates: its update metadata plus where and in which
    /// language it is installed.
    /// </summary>
    public partial class Game : GameInfo
    {
        public string InstallPath { get; set; }

        /// <summary>Games served under this one; listed in its group after it.</summary>
        public IList<Game> SubGames { get; set; } = new List<Game>();

        public AppLanguage SelectedLanguage { get; set; }

        public ServiceRegion ServiceRegion { get; set; }

        /// <summary>The updater that installs and updates this game.</summary>
        public IGameUpdater Updater { get; set; }

        /// <summary>
        /// Other "key\value" registry paths under which an existing install may be registered.
        /// </summary>
        public IList<string> AlternativeRegistrySubKeys { get; set; }

        /// <summary>
        /// The L1 update server the game is updated from; null for a game the US4 updater serves.
        /// </summary>
        public Enums.L1UpdateServerNetwork? L1UpdateServerNetwork { get; set; }

        /// <summary>False while the game may not be started (maintenance, service stopped).</summary>
        public bool CanRun => ExeEnableFlag != 0;

        /// <summary>The code activity logs name the game by.</summary>
        public string GetCode() => GameId;

        /// <summary>The name of the game's process: its program file without the extension.</summary>
        public string ProcessName => System.IO.Path.GetFileNameWithoutExtension(ExeFileName ?? string.Empty);

        /// <summary>True while the game's process runs (kept by the launcher's running-game monitor).</summary>
        public bool IsRunning { get; set; }

        /// <summary>When the user last accepted the game's install agreement.</summary>
        public System.DateTime AcceptedEula { get; set; }

        /// <summary>The continent the game is published for (region controllers filter BRILELIN groups by it).</summary>
        public Enums.PublishContinent PublishContinent { get; set; }

        /// <summary>The game's own minimum version, which the platform's minimum is compared with.</summary>
        public double MinGameVersion { get; set; }

        /// <summary>True when the game's version meets the given minimum.</summary>
        public bool IsValidMinVersion(double minVersion) => GlobalVersion >= minVersion;
    }
}
