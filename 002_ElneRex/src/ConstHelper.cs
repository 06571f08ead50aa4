namespace ElneRex
{
    /// <summary>
    /// Names the start shares: the views App.NavigateView opens, and the app.config key and
    /// launcher file of an install made by a farm (a fixed folder set by the operator).
    /// </summary>
    public static class ConstHelper
    {
        public const string MAIN_VIEW_NAME = "MainWindow";

        public const string LOGIN_VIEW_NAME = "SignInWindow";

        public const string FARM_INSTALL_LOCATION = "FarmInstallLocation";

        public const string FARM_LAUNCHER_FILE_NAME = "QuavaVel.exe";
    }
}
