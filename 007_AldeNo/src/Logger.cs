/*
 * Writes Info, Debug and Error entries through a log4net logger, prefixing each with the calling
 * method name and source line number. While UseEncryption is true, it replaces the text with
 * RSAEncrytor output. The Instance property creates one Logger on first use. Its constructor sets
 * UseEncryption, publishes the matching file extension to log4net before loading the XML
 * configuration, then removes old log files. Debug entries are written only when CanWriteDebug is
 * set and the text differs from the previous debug message.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Reflection;

namespace AldeNo
{
    public partial class Logger
    {
        private const string NormalLogFileExtension = ".log";
        /// <summary>
        /// Returned by GetLogFileExtension while UseEncryption is true.
        /// </summary>
        private const string EncryptionLogFileExtension = ".logx";

        private static Logger _Instance = null;

        private readonly log4net.ILog _Log;

        private int _ServiceNetwork;

        /// <summary>
        /// Last text passed to Debug; only Debug reads or writes it.
        /// </summary>
        private string _SavedMessage;

        /// <summary>
        /// Static so the static GetMessage can read it; every constructor call sets it to true.
        /// </summary>
        private static bool _UseEncryption;
        public static bool UseEncryption
        {
            get { return _UseEncryption; }
            private set { _UseEncryption = value; }
        }

        public bool CanWriteDebug { get; set; }

        /// <summary>
        /// Builds the log4net logger from AldeNo.xml beside the executing assembly and deletes
        /// log files last written more than ten days ago.
        /// </summary>
        public Logger()
        {
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // With an empty directory, Path.Combine would leave AldeNo.xml relative to the working
            // directory, so construction stops here instead.
            if (string.IsNullOrEmpty(path)) throw new ArgumentNullException();

            this._Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            UseEncryption = true;

            // Must run before Configure: the extension is placed in log4net's global context so
            // the XML configuration can refer to it when appenders are created.
            log4net.GlobalContext.Properties["LogFileExtension"] = GetLogFileExtension();
            log4net.Config.XmlConfigurator.Configure(new FileInfo(Path.Combine(path, "AldeNo.xml")));

            CleanUp(DateTime.Now.AddDays(-10));
        }

        public static Logger Instance
        {
            get
            {
                // Creates a Logger only when none is cached; later reads return the same object.
                var temp = _Instance ?? new Logger();

                _Instance = temp;
                return temp;
            }
        }

        public void Info(string message)
        {
            string msg = GetMessage(message);
            this._Log.Info(msg);

        }

        public void Debug(string message)
        {
            if (!CanWriteDebug) return;
            // Only an immediate repeat is dropped, so the sequence A, A, B, A writes A, B, A.
            if (this._SavedMessage == message) return;

            this._SavedMessage = message;

            string msg = GetMessage(message);
            this._Log.Debug(msg);
        }

        public void Error(string message)
        {
            string msg = GetMessage(message);
            this._Log.Error(msg);
        }

        public void Error(Exception ex)
        {
            // ToString already contains the message, then adds the exception type and stack trace,
            // so the message appears twice.
            string msg = GetMessage(ex.Message + "\n" + ex.ToString());
            this._Log.Error(msg);
        }

        private static string GetMessage(string message)
        {
            // Frame 0 is GetMessage and frame 1 is the public Info, Debug or Error method, so
            // frame 2 is the code that called the logger.
            StackFrame frame = new StackFrame(2, true);
            var temp = "";
            var method = frame.GetMethod();
            if (method != null)
            {
                if (method.ReflectedType != null)
                    temp = method.ReflectedType.Name + "." + method.Name;
                else
                    temp = method.ToString();
            }
            // Is 0 when no debug symbols are available for the caller.
            int lineCount = frame.GetFileLineNumber();
            string str = string.Format
                (
                    "[{0,-40}][{1,-4}] {2}",
                    temp,
                    lineCount,
                    message
                );

            // The whole formatted line, prefix included, is encrypted.
            if (UseEncryption) return RSAEncrytor.Instance.EncryptMessage(str);

            return str;
        }

        public void CleanUp(string logDirectory, string fileName, string extension, DateTime date)
        {
            if (string.IsNullOrEmpty(logDirectory)) throw new ArgumentException("logDirectory is missing");
            if (string.IsNullOrEmpty(fileName)) throw new ArgumentException("fileName is missing");
            if (string.IsNullOrEmpty(extension)) throw new ArgumentException("extension is missing");

            var directory = new DirectoryInfo(logDirectory);
            if (!directory.Exists) return;

            // With fileName "AldeNo" and extension ".logx" the pattern is "AldeNo*.logx"; only
            // files last written strictly before date are deleted.
            var query = from file in directory.GetFiles(fileName + "*" + extension)
                        where file.LastWriteTime < date
                        select file;

            foreach (var file in query)
            {
                file.Delete();
            }
        }

        private string GetLogFileExtension()
        {
            if (!UseEncryption) return NormalLogFileExtension;

            return EncryptionLogFileExtension;
        }

    }
}
