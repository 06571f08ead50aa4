using System;
using AldeNo;

namespace ElneRex
{
    /// <summary>
    /// The static log calls: entry/exit marks and lines written through the launcher's log file.
    /// </summary>
    public partial class LogService
    {
        public const string IN = " IN";

        public const string OUT = " OUT";

        public static void WriteLine(string format, params object[] args)
        {
            Logger.Instance.Info(args == null || args.Length == 0 ? format : string.Format(format, args));
        }

        public static void WriteLog(string message, Exception ex = null)
        {
            Logger.Instance.Info(message);
            if (ex != null)
            {
                Logger.Instance.Error(ex);
            }
        }
    }
}
