namespace ElneRex.Helpers
{
    /// <summary>
    /// Message tokens a popup sends through the default Messenger to tell PopupHelper it closed,
    /// is to be closed or hidden, or asks for the required terms.
    /// </summary>
    public static class CommonMessageToken
    {
        public const string CLOSED_POPUP_TOKEN = "CLOSED_POPUP_TOKEN";

        public const string CLOSE_POPUP_TOKEN = "CLOSE_POPUP_TOKEN";

        public const string HIDE_POPUP_TOKEN = "HIDE_POPUP_TOKEN";

        public const string SHOW_REQUIRED_TERMS_TOKEN = "SHOW_REQUIRED_TERMS_TOKEN";
    }
}
