namespace ElneRex.ViewModels
{
    /// <summary>
    /// Message texts window view models send through the default Messenger.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Asks the view to close its window.
        /// </summary>
        public const string CLOSING_WINDOW = "CLOSING_WINDOW";

        /// <summary>
        /// Sent by GameWorkManager once no queued game work is left to start.
        /// </summary>
        public const string CheckStartBrowser = "CheckStartBrowser";

        public const string Message_StartGameTimer_Elapsed_OtherGroupGameStarting = "Start timer elapsed: a game of another group starts";
        public const string Message_StartGameTimer_Elapsed_StartedAllGames = "Start timer elapsed: every game has started";
        public const string Message_RunGame_Precheck_CheckFilePath = "Run game precheck: checking game file paths";
        public const string Message_RunGame_Precheck_Invalid_FilePath = "Run game precheck: invalid game file path {0}";

        /// <summary>
        /// Gives the focus back to the main view.
        /// </summary>
        public const string MainViewFocus = "MainViewFocus";
    }
}
