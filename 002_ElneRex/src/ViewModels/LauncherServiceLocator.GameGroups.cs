/*
 * Builds and caches game groups for the launcher. The available games are optionally filtered,
 * then each game is paired with its sub-games to form a GameGroup. The result is kept in the
 * shared gameGroups field until a call with bypassCache rebuilds it. Role queries are passed on to
 * the account service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using Fenberia.Data;
using Fenberia.Data.Enums;

namespace ElneRex.ViewModels
{
    /// <summary>
    /// LauncherServiceLocator.
    /// </summary>
    public partial class LauncherServiceLocator : ViewModelBase, ILauncherServiceProvider
    {
        /// <summary>
        /// GetAvailableTagGroups.
        /// </summary>
        /// <returns>IList&lt;GameGroup&gt;.</returns>
        public async Task<IList<GameGroup>> GetAvailableTagGroupsAsync(Predicate<Game> predicate = null, bool bypassCache = false)
        {
            // A cached list is returned as is, so a predicate passed here only takes effect when
            // the list is rebuilt.
            if (this.gameGroups != null && !bypassCache)
            {
                return this.gameGroups;
            }

            var games = bypassCache
                ? await this.ReloadAvailableGamesAsync()
                : await this.GetAvailableGamesAsync();
            if (games == null)
            {
                // A null game source yields GameGroup.EmptyList and leaves the cache unset, so the
                // next call tries again.
                return GameGroup.EmptyList;
            }

            if (predicate != null)
            {
                games = games.Where(g => predicate(g));

                foreach (var g in games)
                {
                    // Sub-game lists are replaced on the game objects themselves, keeping only
                    // sub-games that also match the predicate.
                    g.SubGames = g.SubGames.Where(s => predicate(s)).ToList();
                }
            }

            // Each group lists the main game first, then its sub-games, with Union dropping
            // duplicates: main A with subs [B, B] gives [A, B]. A group is playable if any member
            // can run.
            this.gameGroups = (from g in games
                               let list = g.SubGames.Any()
                                   ? new List<Game> { g }.Union(g.SubGames).ToList()
                                   : new List<Game> { g }
                               let order = this.GetGameOrder(g, predicate)
                               select new GameGroup
                               {
                                   Games = list,
                                   MainGame = list.First(),
                                   SelectedGame = list.First(),
                                   DisplayGame = list.First(),
                                   IsPlayable = list.Any(t => t.CanRun),
                               }).ToList();

            return this.gameGroups;
        }

        /// <summary>
        /// GetMyRoles.
        /// </summary>
        /// <returns>IEnumerable&lt;MyRoles&gt;.</returns>
        public async Task<IEnumerable<MyRoles>> GetMyRolesAsync()
        {
            return await this.NpService.Account.GetMyRolesAsync();
        }
    }
}
