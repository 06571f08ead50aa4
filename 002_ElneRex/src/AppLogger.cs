using AldeNo;

namespace ElneRex
{
    /// <summary>
    /// The launcher's short log calls: written through the launcher's log file (AldeNo's Logger).
    /// </summary>
    public static class AppLogger
    {
        public static void Log(string message)
        {
            Logger.Instance.Info(message);
        }
    }
}
