using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using MPlayerAgent;
using MPlayerAgentRemoteNet;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Program.Tests.MPlayerAgentRemoteNet
{
    public sealed class MPlayerAgentRemoteTests : IDisposable
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);
        private readonly AgentServer _agent;
        private readonly MPlayerAgentRemote _remote;

        public MPlayerAgentRemoteTests()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _agent = new AgentServer(port);
            _remote = new MPlayerAgentRemote(port);
            var connected = Signal<EventArgs>(h => _remote.Connected += (s, e) => h(e));
            _remote.TurnOn();
            Assert.True(connected.Wait(Wait) && _agent.WaitForLauncher(Wait), "client did not connect");
        }

        public void Dispose()
        {
            _remote.TurnOff();
            _agent.Dispose();
        }

        private static Task<T> Signal<T>(Action<Action<T>> subscribe)
        {
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            subscribe(e => tcs.TrySetResult(e));
            return tcs.Task;
        }

        private static T Await<T>(Task<T> task)
        {
            Assert.True(task.Wait(Wait), "event not raised in time");
            return task.Result;
        }

        [Fact]
        public void OutgoingMessagesCarryIdAndDataOfMessageBuilder()
        {
            var games = new List<GameMeta> { new GameMeta { AppId = "A1", ProcessId = 42 } };

            _remote.RequestUpdateGameStatus(games);

            Assert.True(_agent.Received.TryTake(out var sent, Wait));
            Assert.Equal(MessageBuilder.BuildCommandUpdateGameStatusMessage(games), sent);
            var message = JObject.Parse(sent);
            Assert.Equal(101, (int)message["id"]);
            Assert.Equal("A1", (string)message["data"][0]["appId"]);
            Assert.Equal(42, (int)message["data"][0]["processId"]);
        }

        [Fact]
        public void QuitAgentClosesTheLinkAndTurnsTheClientOff()
        {
            var disconnected = Signal<EventArgs>(h => _remote.Disconnected += (s, e) => h(e));

            _remote.RequestQuitAgent();

            Assert.True(_agent.Received.TryTake(out var sent, Wait));
            Assert.Equal("{\"id\":201,\"data\":null}", sent);
            Await(disconnected);
            Assert.False(_remote.IsConnected);
            Assert.True(SpinWait.SpinUntil(() => !_remote.IsTurnedOn, Wait));
        }

        [Fact]
        public void StartGameRequestReachesHandlerAndResponseGoesBackAs502()
        {
            _remote.StartGameReceived += (s, e) =>
                _remote.RequestStartGameResponse(new StartGame { AppId = e.StartGame.AppId, Code = e.StartGame.Code + 100 });
            var received = Signal<StartGameEventArgs>(h => _remote.StartGameReceived += (s, e) => h(e));

            _agent.RequestStartGame("L1", 7);

            var request = Await(received);
            Assert.Equal("L1", request.StartGame.AppId);
            Assert.Equal(7, request.StartGame.Code);
            Assert.True(_agent.StartGameResponses.TryTake(out var response, Wait));
            Assert.Equal("L1", (string)response["appId"]);
            Assert.Equal(107, (int)response["code"]);
            Assert.Equal(502, (int)JObject.Parse(_agent.Received.Take())["id"]);
        }

        [Fact]
        public void ErrorMessageRaisesRemoteError()
        {
            var error = Signal<RemoteErrorEventArgs>(h => _remote.RemoteError += (s, e) => h(e));

            _agent.Push(401, new { errorCode = 13, errorMsg = "agent failed" });

            var args = Await(error);
            Assert.Equal(13, args.RemoteError.Code);
            Assert.Equal("agent failed", args.RemoteError.Message);
        }

        [Fact]
        public void StreamingNotificationsRaiseStreamingEvents()
        {
            var started = Signal<EventArgs>(h => _remote.StreamingStarted += (s, e) => h(e));
            var stopped = Signal<EventArgs>(h => _remote.StreamingStopped += (s, e) => h(e));

            _agent.Push(301, null);
            Await(started);
            Assert.False(stopped.IsCompleted);
            _agent.Push(302, null);
            Await(stopped);
        }

        [Fact]
        public void MalformedMessageIsReportedAsInnerErrorAndLinkStays()
        {
            var raw = Signal<MPlayerMessageEventArgs>(h => _remote.MessageReceived += (s, e) => h(e));
            var inner = Signal<ExceptionEventArgs>(h => _remote.InnerError += (s, e) => h(e));

            _agent.Push("{not json");

            Assert.Equal("{not json", Await(raw).Message);
            Assert.IsAssignableFrom<JsonException>(Await(inner).Exception);
            Assert.True(_remote.IsConnected);
        }

        [Fact]
        public void ErrorMessageWithoutDataIsReportedAsInnerError()
        {
            var remoteErrorRaised = false;
            _remote.RemoteError += (s, e) => remoteErrorRaised = true;
            var inner = Signal<ExceptionEventArgs>(h => _remote.InnerError += (s, e) => h(e));

            _agent.Push(401, null);

            Assert.IsType<NullReferenceException>(Await(inner).Exception);
            Assert.False(remoteErrorRaised);
        }
    }
}
