using System.Collections.Generic;
using System.Linq;
using ElneRex.Settings;
using Fenberia.Data;
using GameInfoService;

namespace ElneRex
{
    /// <summary>The listed games the launcher installed on this PC.</summary>
    public class PortableGameApp
    {
        public IList<Game> GetItemList()
        {
            var installed = AppSettings.GamesInstalledByLauncher;
            return GameInfoManager.Instance.GameGroups.SelectMany(gg => gg.Games).Where(g => installed.Contains(g.GameId)).ToList();
        }
    }
}
