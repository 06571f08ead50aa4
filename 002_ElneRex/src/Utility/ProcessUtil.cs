using System.Runtime.InteropServices;

namespace ElneRex.Utility
{
    public static class ProcessUtil
    {
        // QUERY_USER_NOTIFICATION_STATE: busy (a full-screen application), Direct3D full screen,
        // presentation mode.
        private const int QUNS_BUSY = 2, QUNS_RUNNING_D3D_FULL_SCREEN = 3, QUNS_PRESENTATION_MODE = 4;

        [DllImport("shell32.dll")]
        private static extern int SHQueryUserNotificationState(out int state);

        /// <summary>
        /// True while a full-screen process (e.g. a game) runs on the user's desktop.
        /// </summary>
        public static bool IsFullScreen()
        {
            int state;
            if (SHQueryUserNotificationState(out state) != 0)
                return false;
            return state == QUNS_BUSY || state == QUNS_RUNNING_D3D_FULL_SCREEN || state == QUNS_PRESENTATION_MODE;
        }
    }
}
