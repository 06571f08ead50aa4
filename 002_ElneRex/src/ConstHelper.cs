namespace ElneRex
{
    /// <summary>
    /// Names the start shares: the views App.NavigateView opens, and the app.config key and
    /// launcher file of an install made by a farm (a fixed folder set by the operator), and the
    /// custom schemes the browser hands to the app.
    /// </summary>
    public static class ConstHelper
    {
        public const string MAIN_VIEW_NAME = "MainWindow";

        public const string LOGIN_VIEW_NAME = "SignInWindow";

        public const string FARM_INSTALL_LOCATION = "FarmInstallLocation";

        public const string FARM_LAUNCHER_FILE_NAME = "QuavaVel.exe";

        /// <summary>Custom scheme of links from web pages that the app's views handle (CustomSchemeUrlMessage).</summary>
        public const string CommunityEventLinkPrefix = "elnerex-link";

        /// <summary>Custom scheme the sign-up pages return to (scheme://signup_callback?result=…).</summary>
        public const string XLinkPrefix = "elnerex-signup";
    }
}
