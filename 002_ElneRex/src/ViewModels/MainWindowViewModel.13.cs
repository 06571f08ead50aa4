using System;
using System.Linq;
using System.Threading.Tasks;
using Fenberia.Data;
using Fenberia.Data.Models;
using ElneRex.Models.MPlayer;

namespace ElneRex.ViewModels
{
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// Awaits the launcher readiness check; any failure is rethrown as a plain Exception
        /// carrying only the original message.
        /// </summary>
        private async Task WaitForReadyAsync()
        {
            try
            {
                await LauncherContext.Current.CheckReadyAsync();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// async void, so exceptions rethrown from the catch cannot be awaited by the caller.
        /// </summary>
        private async void FilterAndStartGame(string query)
        {
            try
            {
                await Task.Run(async () =>
                {
                    await Task.Delay(1000);
                    // Only games with a non-empty AccessCode can match; the first exact match
                    // across all groups wins.
                    var foundGame = GameGroups.SelectMany(group => group.Games).FirstOrDefault(game =>
                    {
                        if (!string.IsNullOrEmpty(game.AccessCode))
                        {
                            return game.AccessCode == query;
                        }
                        return false;
                    });
                    if (foundGame == null)
                    {
                        return;
                    }
                    // Selection, group, stored id and the extra delay are only updated when a
                    // different game matched.
                    if (GameSelection.Game.GameId != foundGame.GameId)
                    {
                        GameSelection.Game = foundGame;
                        SelectedGameGroup = GameGroups.FirstOrDefault(group => group.Games.Any(game => game.GameId == foundGame.GameId));
                        GameSelection.SetGameId(foundGame.GameId);
                        SaveLastSelectedGameId(foundGame.GameId);
                        await Task.Delay(1000);
                    }
                    // Checks the currently selected game, which equals foundGame after the block
                    // above.
                    StartGameResponseCodes startGameResponseCodes = ResolveStartGameResponse(GameSelection.Game);
                    if (startGameResponseCodes != StartGameResponseCodes.Success)
                    {
                        ShowStartGameError(LauncherContext.Current, startGameResponseCodes);
                        return;
                    }
                    // Not awaited, so failures inside the started game are not caught here.
                    PlayGameAsync(foundGame);
                });
            }
            catch (Exception ex)
            {
                ShowStartGameError(LauncherContext.Current, StartGameResponseCodes.CommunicationError);
                throw new Exception(ex.Message);
            }
        }

        private async void HandleCommonData(CommonData commonData)
        {
            string launchId = commonData.LaunchId;
            if (launchId == "LAUNCH")
            {
                await OpenUrlAsync(commonData.Tab, commonData.Category);
            }
            else if (launchId == "UNRESOLVED_LAUNCH_ID")
            {
                // Loads the tab text into the built-in browser instead of opening it as a URL.
                Browser.Load(commonData.Tab.ToString());
            }
        }
    }
}
