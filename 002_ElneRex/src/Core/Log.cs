using System;

namespace Core
{
    /// <summary>
    /// Log calls of the browser handlers, written to the launcher's log (AldeNo.Logger).
    /// </summary>
    internal static class Log
    {
        public enum Category
        {
            Cef
        }

        public static AldeNo.Logger Default => AldeNo.Logger.Instance;

        public static void Info(object sender, string message)
        {
            Default.Info(message);
        }

        public static void Error(object sender, Exception ex)
        {
            Default.Error(ex);
        }

        public static void Error(object sender, string message)
        {
            Default.Error(message);
        }
    }

    /// <summary>
    /// Debug lines of the browser handlers, written to the launcher's debug log with their category.
    /// </summary>
    internal static class Debug
    {
        public static void WriteLine(Log.Category category, string message)
        {
            Log.Default.Debug("[" + category + "] " + message);
        }
    }
}
