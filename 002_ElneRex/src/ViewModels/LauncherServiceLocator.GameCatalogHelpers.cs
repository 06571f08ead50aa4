using Core;
using Fenberia.Data;
using Fenberia.Data.Enums;
using Fenberia.Data.Models.NPData;
using GalaSoft.MvvmLight;
using GameInfoService;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;

namespace ElneRex.ViewModels
{
    /// <summary>
    /// Members the other pieces call and none of them declares.
    /// </summary>
    public partial class LauncherServiceLocator : ViewModelBase, ILauncherServiceProvider
    {
        /// <summary>The game picked in the launcher: the one the service calls are made for.</summary>
        private SelectedGameInfo SelectedGame => new SelectedGameInfo { LoginEmail = LoginResult?.Email, ServerName = ContextGame?.GameServerInfo.Servers.FirstOrDefault()?.Name };

        /// <summary>The platform account calls, made for the game the calls are made for.</summary>
        private NpServiceClient NpService => new NpServiceClient(GetOrCreateService(), ContextGame);

        /// <summary>Rest calls go through the session client.</summary>
        private AuthClient GetRestClient()
        {
            return GetOrCreateService();
        }

        /// <summary>A failed call's state is kept as the last error for the caller to show.</summary>
        private void SetFriendlyState(ErrorResult state)
        {
            LastError = state;
        }

        /// <summary>Each tick asks the platform again whether the submitted code was approved.</summary>
        private void OnStatusTimerTick(string message)
        {
            if (GetOrCreateService().GetToken(ContextGame?.AppId, string.Empty) is TokenResult token && !string.IsNullOrEmpty(token.Token))
            {
                isAuthenticating = true;
                statusTimer.Stop();
            }
        }

        /// <summary>The page whose popups, when closed, mean a recharge was made (the PopupCloseNoticeUrl setting).</summary>
        private string GetPopupCloseNoticeUrl()
        {
            return ConfigurationManager.AppSettings["PopupCloseNoticeUrl"] ?? string.Empty;
        }

        private IList<GameGroup> ReloadGameGroup()
        {
            return GetAvailableTagGroupsAsync(null, true).GetAwaiter().GetResult();
        }

        private async Task<IEnumerable<Game>> GetAvailableGamesAsync()
        {
            ElneRex.Helpers.GameCatalogLoader.LoadShippedGroups();
            return await WithUpdatersAsync((await GameInfoManager.Instance.GetGameGroupsAsync(false, default(GameGroupFilter))).SelectMany(gg => gg.Games));
        }

        private async Task<IEnumerable<Game>> ReloadAvailableGamesAsync()
        {
            ElneRex.Helpers.GameCatalogLoader.LoadShippedGroups();
            return await WithUpdatersAsync((await GameInfoManager.Instance.GetGameGroupsAsync(true, default(GameGroupFilter))).SelectMany(gg => gg.Games));
        }

        /// <summary>Gives each game (and sub-game) without one the updater its work runs; a US4 game first
        /// learns its version, repository and full download from the US4 info server (the LUpdateAddress argument).</summary>
        private async Task<IEnumerable<Game>> WithUpdatersAsync(IEnumerable<Game> games)
        {
            var list = games.ToList();
            foreach (var game in list.SelectMany(g => new[] { g }.Concat(g.SubGames)).Where(g => g.Updater == null))
            {
                if (game.L1UpdateServerNetwork == null)
                    await GameUpdaterRepository.FillUS4GameAsync(game, AppArgs.Instance.LUpdateAddress);
                game.Updater = CreateGameUpdater(game);
            }
            return list;
        }

        /// <summary>Place of the game in the saved play order; -1 when it was never played.</summary>
        private int GetGameOrder(Game game, Predicate<Game> predicate)
        {
            return Settings.AppSettings.GetPlayGameListFromConfig().IndexOf(game.GameId);
        }

        /// <summary>The signed-in email and the server of the game the calls are made for.</summary>
        private sealed class SelectedGameInfo
        {
            internal string LoginEmail { get; set; }

            internal string ServerName { get; set; }
        }

        private sealed class NpServiceClient
        {
            internal NpServiceClient(AuthClient client, Game game)
            {
                Account = new NpAccount(client, game);
            }

            internal NpAccount Account { get; }
        }

        private sealed class NpAccount
        {
            private readonly AuthClient client;
            private readonly Game game;

            internal NpAccount(AuthClient client, Game game)
            {
                this.client = client;
                this.game = game;
            }

            /// <summary>The account's serviceable roles that name a known role.</summary>
            internal Task<IEnumerable<MyRoles>> GetMyRolesAsync()
            {
                return Task.Run(() =>
                {
                    var result = client.GetUserRoles(game?.AppId, game?.AppGroupId);
                    IEnumerable<MyRoles> roles = result?.Data?.Serviceable
                        .Select(name => Enum.TryParse(name, true, out MyRoles role) ? (MyRoles?)role : null)
                        .Where(role => role.HasValue).Select(role => role.Value).ToList();
                    return roles ?? Enumerable.Empty<MyRoles>();
                });
            }
        }
    }
}
