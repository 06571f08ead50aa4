using Fenberia.Data;

namespace ElneRex
{
    /// <summary>
    /// Checks of the open-beta pages' game-start links.
    /// </summary>
    public static class OpenBetaSpecialHelpers
    {
        /// <summary>True when the game selected in the main window must be updated before it starts.</summary>
        public static bool IsGameUpdateRequired()
        {
            return LauncherManager.Instance.SelectedGame?.Updater?.Status == UpdaterStatus.UpdateNeeded;
        }
    }
}
