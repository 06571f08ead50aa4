namespace Fenberia.Data.Enums
{
    /// <summary>Launcher errors shown to the user; the name is shown as the error code.</summary>
    public enum NCLauncherError
    {
        None,
        NoPermission,
        ExcutePlayerAgentFailed,
        NCLAUNCHER_ERROR_GAME_ALREADY_RUNNING,
        SecondaryAuthFailed,
        SecondaryAuthCancelFailed,
        E_10412
    }
}
