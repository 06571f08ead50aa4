using System;

namespace ElneRex.Exceptions
{
    /// <summary>
    /// 런처에서 핸들링 되지 않는 예외 
    /// </summary>
    public class LauncherUnhandledException : Exception
    {
        /// <summary>
        /// Used for exceptions the launcher does not otherwise handle; message and inner exception
        /// pass through unchanged.
        /// </summary>
        public LauncherUnhandledException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
