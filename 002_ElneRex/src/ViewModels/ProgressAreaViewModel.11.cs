using Core;
using Fenberia.Data;

namespace ElneRex.ViewModels
{
    public partial class ProgressAreaViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// Dispatches on exact string equality; a name matching none of the four entries does
        /// nothing. Being async void, exceptions from the awaited tasks are not observed by the
        /// caller.
        /// </summary>
        private async void HandlePendingGame(string gameName)
        {
            if (gameName == EmbeddedStrings.ReadString(48941))
            {
                await ApplyPendingGameAsync();
            }
            else if (gameName == EmbeddedStrings.ReadString(46601))
            {
                await ResumePendingGameAsync();
            }
            else if (gameName == EmbeddedStrings.ReadString(24219))
            {
                SetPendingGameState(ResourceReader.ReadInt32(17124) != 0);
            }
            else if (gameName == EmbeddedStrings.ReadString(24118))
            {
                SetPendingGameState(ResourceReader.ReadInt32(17128) != 0);
            }
        }

        private async void ReceiveGameGroup(GameGroup obj)
        {
            // A null group is ignored, keeping the current group and model.
            if (obj != null)
            {
                CurrentGameGroup = obj;
                // The install model is rebuilt before default selection, which may depend on it.
                GameInstallModel = GameInstallModelService.FromGames(CurrentGameGroup.GetGames());
                SelectDefaultGame();
            }
        }
    }
}
