namespace ElneRex.Messaging
{
    /// <summary>
    /// String messages about a launcher window; CLOSE_WINDOW_MESSAGE asks the open dialog to close.
    /// </summary>
    public static class WindowMessageTypes
    {
        public const string CLOSE_WINDOW_MESSAGE = "CloseWindow";
    }
}
