/*
 * Keeps a WebSocket client to a local agent and turns its traffic into .NET events. TurnOn builds
 * a fresh socket, wires its callbacks through LinkEvents and connects on a thread-pool task; the
 * open and close callbacks set IsConnected, which raises Connected or Disconnected. Each incoming
 * text is first reported raw through MessageReceived, then parsed as a RemoteMessage and
 * dispatched by its id to the streaming, error and start-game events. Outgoing requests are built
 * by MessageBuilder and pass through Send, which needs a live socket. Most failures are reported
 * through InnerError rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using WebSocketSharp;

namespace MPlayerAgentRemoteNet
{
    public class MPlayerAgentRemote
    {
        public int Port { get; private set; }
        public string EndPoint { get; private set; }
        public bool IsTurnedOn { get; private set; }

        /// <summary>
        /// Every assignment raises Connected or Disconnected, even when the value does not change;
        /// only the socket's open and close callbacks assign it.
        /// </summary>
        public bool IsConnected
        {
            get { return _isConnected; }
            private set
            {
                _isConnected = value;
                if (_isConnected)
                    OnConnected();
                else
                    OnDisconnected();
            }
        }

        public const int DefaultRemotePort = 9102;
        public const string WebSocketPath = "/mplayer-remote";
        private const int ReconnectInterval = 3000;

        /// <summary>
        /// Holds the current socket; Connect replaces it, TurnOff sets it to null and Send reads
        /// it.
        /// </summary>
        private WebSocket _webSocket;
        private bool _isConnected;

        public event EventHandler Connected;
        public event EventHandler Disconnected;

        public event EventHandler<MPlayerMessageEventArgs> MessageReceived;
        public event EventHandler<MPlayerMessageEventArgs> MessageSent;
        public event EventHandler<RemoteErrorEventArgs> RemoteError;
        public event EventHandler<ExceptionEventArgs> InnerError;

        public event EventHandler StreamingStarted;
        public event EventHandler StreamingStopped;
        public event EventHandler<StartGameEventArgs> StartGameReceived;

        /// <summary>
        /// Connected, Disconnected, StreamingStarted and StreamingStopped are raised with null
        /// event args, so handlers must not dereference e.
        /// </summary>
        private void OnConnected()
        {
            if (Connected == null)
                return;

            Connected(this, null);
        }

        private void OnDisconnected()
        {
            if (Disconnected == null)
                return;

            Disconnected(this, null);
        }

        private void OnMessageReceived(string message)
        {
            if (MessageReceived == null)
                return;

            MessageReceived(this, new MPlayerMessageEventArgs(message));
        }

        private void RaiseMessageSent(string message)
        {
            if (MessageSent == null)
                return;

            MessageSent(this, new MPlayerMessageEventArgs(message));
        }

        /// <summary>
        /// A null or missing data field arrives here as null and is reported as an InnerError
        /// instead of a RemoteError.
        /// </summary>
        private void OnRemoteError(RemoteError error)
        {
            if (error == null)
            {
                OnInnerError(new NullReferenceException("RemoteError is null"));
                return;
            }

            if (RemoteError == null)
                return;

            RemoteError(this, new RemoteErrorEventArgs(error));
        }

        /// <summary>
        /// Same null handling as OnRemoteError: a missing payload becomes an InnerError.
        /// </summary>
        private void OnStartGameRequestEvent(StartGame startGame)
        {
            if (startGame == null)
            {
                OnInnerError(new NullReferenceException("StartGame is null"));
                return;
            }

            if (StartGameReceived == null)
                return;

            StartGameReceived(this, new StartGameEventArgs(startGame));
        }

        private void OnInnerError(Exception ex)
        {
            if (InnerError == null)
                return;

            InnerError(this, new ExceptionEventArgs(ex));
        }

        private void OnStreamingStarted()
        {
            if (StreamingStarted == null)
                return;

            StreamingStarted(this, null);
        }

        private void OnStreamingStopped()
        {
            if (StreamingStopped == null)
                return;

            StreamingStopped(this, null);
        }

        #region Initialization

        /// <summary>
        /// Accepts 0 to 65535 inclusive; only the endpoint string is built here, and nothing
        /// connects until TurnOn.
        /// </summary>
        public MPlayerAgentRemote(int port = DefaultRemotePort)
        {
            if (port < 0 || port > 65535)
            {
                throw new ArgumentOutOfRangeException("Invalid port, port should be 0~65535.");
            }
            this.Port = port;
            this.EndPoint = CreateLocalhostEndPoint(Port, WebSocketPath);
        }

        private static string CreateLocalhostEndPoint(int port, string path)
        {
            return $"ws://localhost:{port}{path}";
        }

        /// <summary>
        /// Returns before the handshake finishes because Connect runs it on a thread-pool task; the
        /// outcome shows up through Connected or IsConnected.
        /// </summary>
        public void TurnOn()
        {
            IsTurnedOn = true;
            Connect();
        }

        /// <summary>
        /// Also called from the socket's close callback, so a close from the agent's side leaves
        /// IsTurnedOn false and nothing reconnects until TurnOn is called again.
        /// </summary>
        public void TurnOff()
        {
            IsTurnedOn = false;
            Clear(_webSocket);
            _webSocket = null;
        }

        #endregion

        #region Connect

        private void Connect()
        {
            // The previous socket is closed first so it is not left open once the field is
            // overwritten.
            Clear(_webSocket);
            _webSocket = new WebSocket(EndPoint);
            // Callbacks are attached before connecting so the open callback is in place when the
            // handshake completes.
            LinkEvents(_webSocket);
            Task.Run(_webSocket.Connect);
        }

        #endregion

        /// <summary>
        /// Null is ignored; a failure to close is reported through InnerError and then rethrown,
        /// unlike the other error paths.
        /// </summary>
        private void Clear(WebSocket ws)
        {
            try
            {
                if (ws == null)
                    return;

                ws.Close();
            }
            catch (Exception e)
            {
                OnInnerError(e);
                throw;
            }
        }

        private void LinkEvents(WebSocket ws)
        {
            ws.OnError += (sender, e) =>
            {
                // The library may supply only a message, so an Exception is built from it to fit
                // InnerError's argument type.
                OnInnerError(e.Exception != null ? e.Exception : new Exception(e.Message));
                var isAlive = ws.IsAlive;
            };

            ws.OnMessage += (sender, e) =>
            {
                // Raised before parsing, so listeners see every text even when it is not a valid
                // RemoteMessage.
                OnMessageReceived(e.Data);
                try
                {
                    var message = RemoteMessage.Parse(e.Data);
                    // Ids without a case, such as Debug or the command ids, are ignored.
                    switch (message.Id)
                    {
                        case MessageIds.NotifyStreamingStart:
                            OnStreamingStarted();
                            break;
                        case MessageIds.NotifyStreamingStop:
                            OnStreamingStopped();
                            break;
                        case MessageIds.NotifyError:
                            OnRemoteError((message.Data as JToken)?.ToObject<RemoteError>());
                            break;
                        case MessageIds.NotifyStartGameRequest:
                            OnStartGameRequestEvent((message.Data as JToken)?.ToObject<StartGame>());
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Parse failures, a null parse result (message.Id then throws) and payload
                    // conversion errors all end here and are reported instead of escaping into the
                    // socket library.
                    OnInnerError(ex);
                }
            };

            ws.OnClose += (sender, e) =>
            {
                // IsConnected is cleared first, so Disconnected fires before TurnOff drops the
                // socket.
                IsConnected = false;
                TurnOff();
            };

            ws.OnOpen += (sender, e) =>
            {
                IsConnected = true;
            };

        }

        private void Send(string message)
        {
            // A message sent while not connected is dropped after raising InnerError; the caller
            // gets no exception and nothing is queued.
            if (_webSocket == null || !_webSocket.IsAlive)
            {
                OnInnerError(new Exception("Socket is null or not alive!"));
                return;
            }

            _webSocket.Send(message);
        }

        /// <summary>
        /// Sends id 101 with the list serialized as a JSON array of GameMeta objects.
        /// </summary>
        public void RequestUpdateGameStatus(List<GameMeta> runningGames)
        {
            Send(MessageBuilder.BuildCommandUpdateGameStatusMessage(runningGames));
        }

        public void RequestQuitAgent()
        {
            Send(MessageBuilder.BuildCommandQuitAgentMessage());
        }

        /// <summary>
        /// Answers a start-game request with id 502, carrying the StartGame object as data.
        /// </summary>
        public void RequestStartGameResponse(StartGame startGame)
        {
            Send(MessageBuilder.BuildCommandStartGame(startGame));
        }
    }
}
