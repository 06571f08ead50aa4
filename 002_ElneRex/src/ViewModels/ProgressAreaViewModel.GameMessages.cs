/*
 * Handles pending-game messages by matching the name against stored strings, then restarting the
 * update check, resuming work for the current game or toggling the progress ring; also adopts a
 * received game group and its updater.
 */
using Core;
using Fenberia.Data;
using ElneRex.Helpers;

namespace ElneRex.ViewModels
{
    public partial class ProgressAreaViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// A name matching none of the strings does nothing; as async void, failures in the awaited
        /// calls do not reach the caller.
        /// </summary>
        private async void HandlePendingGame(string gameName)
        {
            if (gameName == EmbeddedStrings.ReadString(48941))
            {
                await RestartUpdateCheckAsync();
            }
            else if (gameName == EmbeddedStrings.ReadString(46601))
            {
                await GameWorkManager.Instance.ResumeGameWorkAsync(GameUpdater?.Game?.GameId);
            }
            else if (gameName == EmbeddedStrings.ReadString(24219))
            {
                UpdateProgressRing(ResourceReader.ReadInt32(17124) != 0);
            }
            else if (gameName == EmbeddedStrings.ReadString(24118))
            {
                UpdateProgressRing(ResourceReader.ReadInt32(17128) != 0);
            }
        }

        private async void ReceiveGameGroup(GameGroup obj)
        {
            // A null group is ignored, keeping the current group.
            if (obj != null)
            {
                SelectedGameGroup = obj;
                // The group's selected game wins over its default; if neither yields a game,
                // GameUpdater becomes null.
                GameUpdater = (obj.SelectedGame ?? obj.GetDefaultGame())?.Updater;
                SelectDefaultGame();
            }
        }
    }
}
