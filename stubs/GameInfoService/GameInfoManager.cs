// Stand-in for the game-info service client: answers with the launcher data, game groups and app tokens it was
// given (nothing it was not given), and issues tokens only for the apps it serves while it holds a launcher it knows.
// The launchers it knows and the apps it serves come from its data file GameInfoService.data.json beside it (tests may
// add their own).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Fenberia.Data;
using Fenberia.Data.Models.NPData;
using Newtonsoft.Json;

namespace GameInfoService
{
    public class GameInfoManager
    {
        public static GameInfoManager Instance { get; } = new GameInfoManager();

        public GameInfoManager()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "GameInfoService.data.json");
            if (File.Exists(path)) JsonConvert.PopulateObject(File.ReadAllText(path), this);
        }

        public Launcher Launcher { get; set; }

        public IList<GameGroup> GameGroups { get; set; } = new List<GameGroup>();

        public GameGroup SelectedGameGroup { get; set; }

        /// <summary>The launchers (by code) the service issues tokens to.</summary>
        public IList<Launcher> Launchers { get; } = new List<Launcher>();

        /// <summary>The app ids the service issues tokens for.</summary>
        public ISet<string> TokenApps { get; } = new HashSet<string>();

        public Task<Launcher> GetLauncherAsync()
        {
            return Task.FromResult(Launcher);
        }

        /// <summary>GameGroupFilter.All is the only filter: every group it was given.</summary>
        public Task<IList<GameGroup>> GetGameGroupsAsync(bool refresh, GameGroupFilter filter)
        {
            return Task.FromResult<IList<GameGroup>>(GameGroups.ToList());
        }

        /// <summary>Null for an app it does not serve or while it holds no launcher it knows.</summary>
        public Task<TokenResult> GetTokenAsync(string appId, string sessionId)
        {
            if (Launcher == null || !Launchers.Any(l => l.Code == Launcher.Code) || !TokenApps.Contains(appId))
            {
                return Task.FromResult<TokenResult>(null);
            }
            return Task.FromResult(new TokenResult { Token = TokenValidator.Issue(appId, 0, Launcher.Code, Launcher.Version) });
        }
    }
}
