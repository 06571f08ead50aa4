using System;
using System.IO;
using System.Linq;
using log4net.Appender;

namespace AldeNo
{
    public partial class Logger
    {
        private const string LogFileName = "AldeNo";

        /// <summary>
        /// Deletes this logger's files older than date from the folder its file appender writes to.
        /// </summary>
        public void CleanUp(DateTime date)
        {
            // An appender that another logger instance is still configuring has no file yet.
            foreach (var appender in log4net.LogManager.GetRepository(typeof(Logger).Assembly).GetAppenders().OfType<FileAppender>().Where(a => !string.IsNullOrEmpty(a.File)))
            {
                CleanUp(Path.GetDirectoryName(appender.File), LogFileName, GetLogFileExtension(), date);
            }
        }
    }
}
