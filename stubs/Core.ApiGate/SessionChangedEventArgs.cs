// Stand-in for the platform's gateway client: tells that the platform ended a session (sign-out elsewhere, kick).
using System;

namespace Core
{
    public delegate void SessionChangedHandler(object sender, SessionChangedEventArgs e);

    public class SessionChangedEventArgs : EventArgs
    {
        public SessionChangedEventArgs(string sessionId)
        {
            SessionId = sessionId;
        }

        public string SessionId { get; }
    }
}
