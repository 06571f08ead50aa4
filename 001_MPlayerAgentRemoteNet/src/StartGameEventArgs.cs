/*
 * Event data that passes a received StartGame request to subscribers.
 */
using System;

namespace MPlayerAgentRemoteNet
{
    public class StartGameEventArgs : EventArgs
    {
        public StartGameEventArgs(StartGame startGame)
        {
            StartGame = startGame;
        }

        public StartGame StartGame { get; set; }
    }
}
