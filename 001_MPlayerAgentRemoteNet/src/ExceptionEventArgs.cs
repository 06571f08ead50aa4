/*
 * Event data carrying one Exception, used to report failures inside the client.
 */
using System;

namespace MPlayerAgentRemoteNet
{
    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; set; }
    }
}
