using System;
using AldeNo;

namespace ElneRex
{
    /// <summary>
    /// The service layer's log: writes through the launcher's log file (AldeNo's Logger).
    /// </summary>
    public partial class LogService
    {
        public static LogService Instance { get; } = new LogService();

        public void Debug(string message)
        {
            Logger.Instance.Debug(message);
        }

        public void Error(Exception ex)
        {
            Logger.Instance.Error(ex);
        }
    }
}
