/*
 * Reports and records whether launcher instances are running by passing presence ids to
 * LaunchingAppsHelper. Exists, Register and Clear use this launcher's own id, while
 * ExclusiveAppExists checks the other ids in a fixed list.
 */
namespace ElneRex.Helpers
{
    using System.Collections.Generic;

    public static class LauncherPresence
    {
        public static readonly string LauncherPresenceId = "32725f0a-b071-4501-91fd-20af0b473a33";

        private static string ExclusiveTestLauncherPresenceId;

        private static string ExclusiveRCLauncherPresenceId;

        private static string ExclusiveLCLauncherPresenceId;

        /// <summary>
        /// Rebuilt on each access; removing LauncherPresenceId leaves only the ids other than this
        /// launcher's own, and Remove drops only the first occurrence.
        /// </summary>
        private static List<string> AllLauncherPresenceIds
        {
            get
            {
                var ids = new List<string>();
                ids.Add("");
                ids.Add("32725f0a-b071-4501-91fd-20af0b473a33");
                ids.Add("");
                ids.Remove(LauncherPresenceId);

                return ids;
            }
        }

        public static bool ExclusiveAppExists()
        {
            var exclusiveAppExists = false;

            // Stops at the first running id; an empty list leaves the result false.
            foreach (var id in AllLauncherPresenceIds)
            {
                exclusiveAppExists = LaunchingAppsHelper.IsRunning(id);

                if (exclusiveAppExists)
                {
                    break;
                }
            }

            return exclusiveAppExists;
        }

        public static bool Exists()
        {
            return LaunchingAppsHelper.IsRunning(LauncherPresenceId);
        }

        public static bool Register()
        {
            return LaunchingAppsHelper.ExecuteOnceTrackingId(LauncherPresenceId);
        }

        public static bool Clear()
        {
            return LaunchingAppsHelper.ClearTrackingId(LauncherPresenceId);
        }
    }
}
