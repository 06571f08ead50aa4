using System.Collections.Generic;
using System.Threading;

namespace ElneRex.Helpers
{
    /// <summary>
    /// Tracks running apps by id: an app registers its id once as a system-wide named mutex that it
    /// holds until it clears the id or exits, and any process can ask whether an id is held.
    /// </summary>
    public static class LaunchingAppsHelper
    {
        private static readonly Dictionary<string, Mutex> TrackedIds = new Dictionary<string, Mutex>();

        public static bool IsRunning(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }

            lock (TrackedIds)
            {
                if (TrackedIds.ContainsKey(id))
                {
                    return true;
                }
            }

            if (Mutex.TryOpenExisting(MutexName(id), out Mutex mutex))
            {
                mutex.Dispose();
                return true;
            }

            return false;
        }

        /// <summary>
        /// False when the id is already held, by this process or another one.
        /// </summary>
        public static bool ExecuteOnceTrackingId(string id)
        {
            lock (TrackedIds)
            {
                if (TrackedIds.ContainsKey(id))
                {
                    return false;
                }

                var mutex = new Mutex(true, MutexName(id), out bool createdNew);
                if (!createdNew)
                {
                    mutex.Dispose();
                    return false;
                }

                TrackedIds.Add(id, mutex);
                return true;
            }
        }

        /// <summary>
        /// Closing the handle ends the hold from any thread; false when this process did not hold
        /// the id.
        /// </summary>
        public static bool ClearTrackingId(string id)
        {
            lock (TrackedIds)
            {
                if (!TrackedIds.TryGetValue(id, out Mutex mutex))
                {
                    return false;
                }

                TrackedIds.Remove(id);
                mutex.Dispose();
                return true;
            }
        }

        private static string MutexName(string id)
        {
            return @"Global\" + id;
        }
    }
}
