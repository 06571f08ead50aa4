/*
 * Event data holding the raw text of one message exchanged with the agent.
 */
using System;

namespace MPlayerAgentRemoteNet
{
    public class MPlayerMessageEventArgs : EventArgs
    {
        public MPlayerMessageEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
    }
}
