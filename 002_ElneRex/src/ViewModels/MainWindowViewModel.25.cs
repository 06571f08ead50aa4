using System;
using System.Linq;
using System.Threading.Tasks;
using Core;
using Fenberia.Data;
using Fenberia.Data.Enums;
using Fenberia.Data.Models.NPData;
using GameInfo;
using MPlayerAgentRemoteNet;
using ElneRex.Models.MPlayer;
using ElneRex.MPlayerAgent;

namespace ElneRex.ViewModels
{
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// Returns true when the game may start; only the NCS region is checked, every other region
        /// passes straight through.
        /// </summary>
        private async Task<bool> CheckAvailableWorldOccupation()
        {
            if (MPlayerWrapper.Current.AccCode == ServiceRegions.NCS)
            {
                // One lookup per game code: worlds sharing a key are merged into one list, so a
                // code listed twice is queried once.
                var taskArr = GameWrapper.GameWorlds
                    .GroupBy(d => d.Key)
                    .Select(d => GameWrapper.GetWorldOccupation(d.Key, d.SelectMany(w => w.Value).ToList()));

                var worldOccupationResult = await Task.WhenAll(taskArr);
                // A null result means that lookup failed; any failure blocks the start, even if
                // other lookups succeeded.
                if (worldOccupationResult.Any(d => d == null))
                {
                    MPlayerAgentManager.Instance.StartGameResponseCode = StartGameResponseCodes.LauncherServiceError;
                    var result = MPlayerWrapper.Current.LastErrorResult;
                    var error = result != null ?
                        $"{result.ErrorCode}:{result.ErrorMessage}" : string.Empty;
                    await PlaynowMessageBox.ShowAsync(NCLauncherError.E_10412, error, true, ViewHolder.CurrentView);
                    return false;
                }

                // No bar entries at all in any result lets the game start.
                if (!worldOccupationResult.Where(d => d.Value.Count > 0).SelectMany(d => d.Value).Any()) return true;

                // 차단된 월드 
                var bans = worldOccupationResult.Where(d => d.Value.Count > 0).SelectMany(d => d.Value)
                  .Select(d => new { Ban = d, WorldIds = GameWrapper.GameWorlds.FirstOrDefault(w => w.Key == d.GameCode).Value })
                  .Where(d => d.WorldIds != null && d.WorldIds.Contains(d.Ban.WorldId))
                  .Select(d => d.Ban)
                  .ToList();

                // 내실제 월드와 적용받는 월드 가져옴
                int myWorldID = Convert.ToInt32(SelectedGame.GameInfo.WorldId);

                var npsdkError = string.Empty;
                var menuTitle = MenuItems.FirstOrDefault(m => m.IsSelected)?.Title ?? string.Empty;

                // World id 0 is checked before the player's own world, so a bar with id 0 blocks
                // the start whatever world is selected.
                if (bans.Any(d => d.WorldId == 0))
                {
                    MPlayerAgentManager.Instance.StartGameResponseCode = StartGameResponseCodes.AccountStatusBlackAccount;
                    npsdkError = $"{launcher.LastLoginID},0,{menuTitle}";
                    await ShowNpsdkErrorAsync(npsdkError, menuTitle);
                    return false;
                }

                // A bar only blocks when it matches the selected world; bars on other listed
                // worlds are collected but let the game start.
                if (bans.Any(d => d.WorldId == myWorldID))
                {
                    MPlayerAgentManager.Instance.StartGameResponseCode = StartGameResponseCodes.AccountStatusBlackAccount;
                    npsdkError = $"{launcher.LastLoginID},{bans.FirstOrDefault(d => d.WorldId == myWorldID)?.WorldId},{menuTitle}";
                    await ShowNpsdkErrorAsync(npsdkError, menuTitle);
                    return false;
                }
            }
            return true;
        }
    }
}
