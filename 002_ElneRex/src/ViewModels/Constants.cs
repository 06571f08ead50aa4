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
        /// Gives the focus back to the main view.
        /// </summary>
        public const string MainViewFocus = "MainViewFocus";
    }
}
