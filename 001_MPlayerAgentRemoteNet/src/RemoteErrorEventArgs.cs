/*
 * Event data that hands a deserialized RemoteError from the agent to subscribers.
 */
using System;

namespace MPlayerAgentRemoteNet
{
    public class RemoteErrorEventArgs : EventArgs
    {
        public RemoteErrorEventArgs(RemoteError remoteError)
        {
            RemoteError = remoteError;
        }

        public RemoteError RemoteError { get; set; }
    }
}
