// Stand-in for the local MPlayer agent (an outside program): a small WebSocket server on 127.0.0.1
// at /mplayer-remote that speaks the agent's {"id":…,"data":…} messages. It records every message
// the launcher sends, keeps the running games it is told of, sends start-game requests (501) and
// matches the launcher's responses (502) to them, closes the link on quit (201) and answers
// anything else with an error (401). Used by tests in place of the real agent.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace MPlayerAgent
{
    public sealed class AgentServer : IDisposable
    {
        public const string Path = "/mplayer-remote";

        private readonly WebSocketServer _server;
        private readonly HashSet<string> _pendingStarts = new HashSet<string>();

        public AgentServer(int port)
        {
            _server = new WebSocketServer(IPAddress.Loopback, port);
            _server.AddWebSocketService<Session>(Path, s => s.Agent = this);
            _server.Start();
        }

        /// <summary>Every text message received from the launcher, in order.</summary>
        public BlockingCollection<string> Received { get; } = new BlockingCollection<string>();

        /// <summary>Launcher responses (502 data) that matched a start request sent by this agent.</summary>
        public BlockingCollection<JToken> StartGameResponses { get; } = new BlockingCollection<JToken>();

        /// <summary>The running games last reported by the launcher (101 data).</summary>
        public JToken RunningGames { get; private set; }

        public int Port => _server.Port;

        /// <summary>Waits until a launcher's session is open (the launcher may see the link open first).</summary>
        public bool WaitForLauncher(TimeSpan timeout)
        {
            return SpinWait.SpinUntil(() => _server.WebSocketServices[Path].Sessions.Count > 0, timeout);
        }

        /// <summary>Sends a raw text message to every connected launcher.</summary>
        public void Push(string message)
        {
            _server.WebSocketServices[Path].Sessions.Broadcast(message);
        }

        public void Push(int id, object data)
        {
            Push(JsonConvert.SerializeObject(new { id, data }));
        }

        /// <summary>Asks the launcher to start a game (501); its response is expected as 502.</summary>
        public void RequestStartGame(string appId, int code)
        {
            lock (_pendingStarts)
                _pendingStarts.Add(appId);
            Push(501, new { code, appId });
        }

        private void Handle(Session session, string text)
        {
            Received.Add(text);
            JObject message;
            try
            {
                message = JObject.Parse(text);
            }
            catch (JsonException ex)
            {
                session.Reply(401, new { errorCode = 400, errorMsg = ex.Message });
                return;
            }

            var id = (int?)message["id"] ?? 0;
            var data = message["data"];
            switch (id)
            {
                case 101:
                    RunningGames = data;
                    break;
                case 201:
                    session.Quit();
                    break;
                case 502:
                    var appId = (string)data?["appId"];
                    bool pending;
                    lock (_pendingStarts)
                        pending = appId != null && _pendingStarts.Remove(appId);
                    if (pending)
                        StartGameResponses.Add(data);
                    else
                        session.Reply(401, new { errorCode = 404, errorMsg = $"No start request for appId {appId}" });
                    break;
                default:
                    session.Reply(401, new { errorCode = 400, errorMsg = $"Unknown message id {id}" });
                    break;
            }
        }

        public void Dispose()
        {
            _server.Stop();
            Received.Dispose();
            StartGameResponses.Dispose();
        }

        private class Session : WebSocketBehavior
        {
            public AgentServer Agent { get; set; }

            public void Reply(int id, object data)
            {
                Send(JsonConvert.SerializeObject(new { id, data }));
            }

            public void Quit()
            {
                Task.Run(() => Context.WebSocket.Close());
            }

            protected override void OnMessage(MessageEventArgs e)
            {
                Agent.Handle(this, e.Data);
            }
        }
    }
}
