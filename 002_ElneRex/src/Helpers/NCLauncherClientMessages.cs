namespace ElneRex.Helpers
{
    /// <summary>
    /// Messages the running-game monitor sends through the default messenger; receivers match on the text.
    /// </summary>
    public static class NCLauncherClientMessages
    {
        public const string REFRESH_RUNNING_GAME_TIME = nameof(REFRESH_RUNNING_GAME_TIME);
        public const string WINDOW_MINIMIZE_ACTION = nameof(WINDOW_MINIMIZE_ACTION);
        public const string WINDOW_HIDE_ACTION = nameof(WINDOW_HIDE_ACTION);
        public const string WINDOW_CLOSE_ACTION = nameof(WINDOW_CLOSE_ACTION);
        public const string LOCK_COMPUTE_MODE = nameof(LOCK_COMPUTE_MODE);
        public const string SHUTDOWN_COMPUTE_MODE = nameof(SHUTDOWN_COMPUTE_MODE);
    }
}
