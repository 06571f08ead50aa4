/*
 * Names the kinds of confirmation view, from launcher checks to resetting groups of settings.
 */
namespace ElneRex.Enums
{
    public enum ConfirmViewTypes
    {
        /// <summary>
        /// Value zero, so the default for unset fields.
        /// </summary>
        None,
        LauncherCheck,
        AddGameWork,
        CheckWorkingGame,
        ExecuteClose,
        UpdateLauncher,
        ShowAutoShutdownMsg,
        CheckBeforeGameStart,
        ExecuteResetNormalSettings,
        ExecuteResetGameSettings,
        ExecuteResetBroadcastingSettings
    }
}
