/*
 * Launches a game by handing the first work whose Address matches the id, case-insensitively, to
 * RunWork.
 */
using Fenberia.Data;
using Fenberia.Data.Models.Games;
using GalaSoft.MvvmLight;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ElneRex.Helpers
{
    public partial class GameWorkManager : ObservableObject, IGameWorkManager
    {
        public async Task LaunchGameAsync(string GameId)
        {
            var gameWork = GameWorks.FirstOrDefault(work =>
            {
                return string.Equals(work.Address, GameId, StringComparison.OrdinalIgnoreCase);
            });

            // An unmatched id returns without logging or running anything.
            if (gameWork == null) return;

            LogWorkState("");
            await RunWork(gameWork);
        }
    }
}
