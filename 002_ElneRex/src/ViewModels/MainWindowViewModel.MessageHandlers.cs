/*
 * Handles requests coming from the player agent: waiting on the agent, starting a game chosen by
 * app id, and routing common data to navigation or the embedded browser. FilterAndStartGame
 * flattens every group's games, picks the first whose AppId equals the query, makes it the
 * selected game and saved last selection, then either starts it or reports the start response code
 * back through CommandResultReceived.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Fenberia.Data;
using Fenberia.Data.Models;
using ElneRex.Models.MPlayer;
using ElneRex.MPlayerAgent;
using ElneRex.Settings;

namespace ElneRex.ViewModels
{
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        private async Task WaitForReadyAsync()
        {
            try
            {
                await MPlayerAgentManager.Instance.ExecuteAgent();
            }
            catch (Exception ex)
            {
                // Callers receive a plain Exception carrying only the message text, without the
                // inner exception's type or stack trace.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// async void, so a failure is reported to the agent and logged here, not thrown.
        /// </summary>
        private async void FilterAndStartGame(string query)
        {
            try
            {
                await Task.Run(async () =>
                {
                    await Task.Delay(1000);
                    // Only games with a non-empty AppId can match; the first exact match
                    // across all groups wins.
                    var foundGame = GameGroups.SelectMany(group => group.Games).FirstOrDefault(game =>
                    {
                        if (!string.IsNullOrEmpty(game.AppId))
                        {
                            return game.AppId == query;
                        }
                        return false;
                    });
                    if (foundGame == null)
                    {
                        // No match means nothing is selected, started or reported.
                        return;
                    }
                    if (SelectedGameGroup?.SelectedGame?.GameId != foundGame.GameId)
                    {
                        // The match came from a flattened list, so the owning group is found again
                        // by GameId.
                        SelectedGameGroup = GameGroups.FirstOrDefault(group => group.Games.Any(game => game.GameId == foundGame.GameId));
                        SelectedGameGroup.SelectedGame = foundGame;
                        SelectedGameGroup.SelectedGameCode = foundGame.GameId;
                        AppSettings.LastSelectedGameId = foundGame.GameId;
                        // A second one-second pause follows only when the selection changed.
                        await Task.Delay(1000);
                    }
                    // Any code other than Success is passed to CommandResultReceived with the
                    // agent manager as sender, and the game is not started.
                    StartGameResponseCodes startGameResponseCodes = ResolveStartGameResponse(SelectedGameGroup.SelectedGame);
                    if (startGameResponseCodes != StartGameResponseCodes.Success)
                    {
                        CommandResultReceived(MPlayerAgentManager.Instance, startGameResponseCodes);
                        return;
                    }
                    OnStartGame(foundGame);
                });
            }
            catch (Exception ex)
            {
                // Any exception inside the task, including one from OnStartGame, is reported as
                // LauncherServiceError before it is logged.
                CommandResultReceived(MPlayerAgentManager.Instance, StartGameResponseCodes.LauncherServiceError);
                AldeNo.Logger.Instance.Error(ex);
            }
        }

        private async void HandleCommonData(CommonData commonData)
        {
            string launchId = commonData.LaunchId;
            // Any LaunchId other than these two values is ignored.
            if (launchId == "LAUNCH")
            {
                await NavigateAsync(commonData.Tab, commonData.Category);
            }
            else if (launchId == "UNRESOLVED_LAUNCH_ID")
            {
                WebBrowser.Load(commonData.Tab.ToString());
            }
        }
    }
}
