using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ElneRex.Models
{
    /// <summary>
    /// The main game's data per language and the launcher versions its updates brought.
    /// </summary>
    public class DataManager
    {
        public static DataManager Instance { get; } = new DataManager();

        /// <summary>The game data the launcher was given, one entry per language.</summary>
        public IList<GameCommon> Games { get; } = new List<GameCommon>();

        public CultureInfo CultureInfo { get; set; } = CultureInfo.CurrentUICulture;

        public string CurrentLanguage => CultureInfo.ThreeLetterWindowsLanguageName;

        /// <summary>The launcher version each game's last update brought, by game code.</summary>
        public IDictionary<int, string> LauncherUpgradeVersions { get; } = new Dictionary<int, string>();

        /// <summary>When the launcher last started after an upgrade.</summary>
        public DateTime? LastLauncherUpgrade { get; private set; }

        public GameCommon GetCurrentGameDataFromCultureInfo()
        {
            return Games.FirstOrDefault(g => string.Equals(g.Language, CurrentLanguage, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Forgets the versions of updates already applied.</summary>
        public void RemoveUpdatedData()
        {
            LauncherUpgradeVersions.Clear();
        }

        public void UpdateLastLauncherUpgradeWhenLauncherStart()
        {
            LastLauncherUpgrade = DateTime.Now;
        }

        public void AddOrUpdateLauncherUpgradeVersion(GameCommon game)
        {
            LauncherUpgradeVersions[game.GameCode] = game.LauncherVersion;
        }
    }
}
