/*
 * Holds the names used as page-view names for telemetry, as public static strings. The fields are
 * not readonly, so any code can reassign them at run time. Most values are literals that equal
 * their field names; the last three use nameof, which yields the same kind of value.
 */
namespace ElneRex.Helpers
{
    public class AppInsightsTrackPageView
    {
        public static string MPlayer = "MPlayer";
        public static string QuavaVelStartup = "QuavaVelStartup";
        public static string UserSettingsInitFail = "UserSettingsInitFail";
        public static string HomogeneousDetected = "HomogeneousDetected";
        public static string HeterogeneousDetected = "HeterogeneousDetected";
        public static string MutexFail = "MutexFail";
        public static string FirstTime = "FirstTime";
        public static string Kicked = "Kicked";
        public static string Crash = "Crash";
        public static string ShowKB2468871 = "ShowKB2468871";
        public static string ExitNormally = "ExitNormally";

        public static string VerifyIpAuthCodeWindow = "VerifyIpAuthCodeWindow";
        public static string SelfUpdate = "SelfUpdate";
        public static string LannoLia = "LannoLia";
        public static string GameActivity = "GameActivity";
        public static string Settings = "Settings";
        public static string LogoutPage = "LogoutPage";
        public static string TalvaLinWindow = "TalvaLinWindow";
        public static string MainWindow = "MainWindow";
        public static string BuffToon = "BuffToon";

        public static string SignInWindow = "SignInWindow";

        /// <summary>
        /// nameof yields the field's own name, so the value stays in step if the field is renamed.
        /// </summary>
        public static string SelfUpdater = nameof(SelfUpdater);

        public static string SelfUpdaterDialog = nameof(SelfUpdaterDialog);

        public static string UpdateFinish = nameof(UpdateFinish);
    }
}
