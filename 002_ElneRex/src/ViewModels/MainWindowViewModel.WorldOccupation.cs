/*
 * Decides whether a game launch may go on by asking the platform for bans on each game of the
 * selected group. CheckAvailableWorldOccupation makes one GetWorldOccupationAsync call per game
 * code from GameWorlds and waits for all of them. A missing answer, a bar on the whole game or a
 * bar on the configured world stops the launch with a popup and a response code set on
 * MPlayerAgentManager. Outside the NCS service region no check is made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core;
using Fenberia.Data;
using Fenberia.Data.Enums;
using Fenberia.Data.Models.NPData;
using MPlayerAgentRemoteNet;
using ElneRex.Models.MPlayer;
using ElneRex.MPlayerAgent;
using ElneRex.Helpers;

namespace ElneRex.ViewModels
{
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// Returns true when the launch may proceed. Each false path sets StartGameResponseCode
        /// before it shows its popup.
        /// </summary>
        private async Task<bool> CheckAvailableWorldOccupation()
        {
            if (LauncherServiceLocatorReader.Invoke().GetServiceRegion() == ServiceRegions.NCS)
            {
                // Entries that share a game code are merged so each code is asked once. For
                // example, two entries for "100" with [0,1] and [0,1,2] give one call with
                // [0,1,0,1,2].
                var taskArr = GameWorlds
                    .GroupBy(d => d.Key)
                    .Select(d => GetWorldOccupationAsync(d.Key, d.SelectMany(w => w.Value).ToList()));

                // A single failed lookup fails the whole check, even if the other games answered.
                var worldOccupationResult = await Task.WhenAll(taskArr);
                if (worldOccupationResult.Any(d => d == null))
                {
                    MPlayerAgentManager.Instance.StartGameResponseCode = StartGameResponseCodes.LauncherServiceError;
                    // The detail shows the last service error as "code:content", or is empty if
                    // there is none.
                    var result = LauncherServiceLocatorReader.Invoke().LastError;
                    var error = result != null ?
                        $"{result.ErrorCode}:{result.ErrorContent}" : string.Empty;
                    await PopupHelper.ShowErrorPopup(NCLauncherError.E_10412, error, true, ViewHolder.CurrentView);
                    return false;
                }

                // With no bars on any game, the launch is allowed.
                if (!worldOccupationResult.Where(d => d.Value.Count > 0).SelectMany(d => d.Value).Any()) return true;

                // 차단된 월드 
                var bans = worldOccupationResult.Where(d => d.Value.Count > 0).SelectMany(d => d.Value)
                  .Select(d => new { Ban = d, WorldIds = GameWorlds.FirstOrDefault(w => w.Key == d.GameCode).Value })
                  .Where(d => d.WorldIds != null && d.WorldIds.Contains(d.Ban.WorldId))
                  .Select(d => d.Ban)
                  .ToList();

                // 내실제 월드와 적용받는 월드 가져옴
                int myWorldID = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["WorldId"]);

                var npsdkError = string.Empty;
                // The title is empty when no menu item is selected.
                var menuTitle = GameMenuItems?.FirstOrDefault(m => m.IsSelected)?.Title ?? string.Empty;

                // World 0 means the ban covers the game as a whole, so it is checked before the
                // configured world. The alert detail is "loginId,0,title".
                if (bans.Any(d => d.WorldId == 0))
                {
                    MPlayerAgentManager.Instance.StartGameResponseCode = StartGameResponseCodes.AccountStatusBlackAccount;
                    npsdkError = $"{launcher.LastLoginID},0,{menuTitle}";
                    await PopupHelper.ShowAlertAsync(menuTitle, npsdkError);
                    return false;
                }

                if (bans.Any(d => d.WorldId == myWorldID))
                {
                    MPlayerAgentManager.Instance.StartGameResponseCode = StartGameResponseCodes.AccountStatusBlackAccount;
                    // The alert detail carries the login id, the barred world id and the menu
                    // title.
                    npsdkError = $"{launcher.LastLoginID},{bans.FirstOrDefault(d => d.WorldId == myWorldID)?.WorldId},{menuTitle}";
                    await PopupHelper.ShowAlertAsync(menuTitle, npsdkError);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The worlds of the selected group's games by game code: 0 for the game as a whole, then
        /// its servers numbered from 1 in their order.
        /// </summary>
        private IEnumerable<KeyValuePair<string, List<int>>> GameWorlds
        {
            get
            {
                // For example, a game with three servers gives [0,1,2,3]. With no group selected,
                // the sequence is empty.
                return (SelectedGameGroup?.Games ?? new List<Game>()).Select(g => new KeyValuePair<string, List<int>>(
                    g.GameId, new[] { 0 }.Concat(g.GameServerInfo.Servers.Select((s, i) => i + 1)).ToList()));
            }
        }

        /// <summary>
        /// The bars on a game's worlds from the platform's ban answer: a ban bars every world
        /// (world id 0). Null when the platform gave no answer.
        /// </summary>
        private static async Task<WorldOccupation> GetWorldOccupationAsync(string gameCode, List<int> worldIds)
        {
            // A game code that is not numeric is sent as group id 0.
            var ban = await LauncherServiceLocatorReader.Invoke().GetBansAsync(int.TryParse(gameCode, out var appGroupId) ? appGroupId : 0);
            // The caller treats null as a service failure and shows the error popup.
            if (ban == null)
            {
                return null;
            }

            var bars = new List<WorldBan>();
            // Only IsBanned is read, so world 0 is the only bar this can produce.
            if (ban.IsBanned)
            {
                bars.Add(new WorldBan { GameCode = gameCode, WorldId = 0 });
            }

            return new WorldOccupation { Value = bars };
        }

        private sealed class WorldOccupation
        {
            public List<WorldBan> Value { get; set; }
        }

        private sealed class WorldBan
        {
            public string GameCode { get; set; }

            public int WorldId { get; set; }
        }
    }
}
