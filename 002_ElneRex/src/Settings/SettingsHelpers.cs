using System;

namespace ElneRex.Settings
{
    /// <summary>
    /// AutoUpdate choices; Stop is the stored default.
    /// </summary>
    public enum StopUpdateOption
    {
        Stop
    }

    public static class Utils
    {
        /// <summary>
        /// Windows sets SAFEBOOT_OPTION only when it was started in safe mode.
        /// </summary>
        public static bool IsSafeMode()
        {
            return !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SAFEBOOT_OPTION"));
        }
    }

    public static class WindowHelper
    {
        public static double ScreenWidth => System.Windows.SystemParameters.PrimaryScreenWidth;

        public static double ScreenHeight => System.Windows.SystemParameters.PrimaryScreenHeight;
    }
}
