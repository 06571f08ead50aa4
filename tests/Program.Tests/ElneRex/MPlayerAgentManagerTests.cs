using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ElneRex.MPlayerAgent;
using ElneRex.Models.MPlayer;
using Fenberia.Data;
using GalaSoft.MvvmLight.Messaging;
using GameInfoService;
using MPlayerAgent;
using MPlayerAgentRemoteNet;
using Xunit;

namespace Program.Tests.ElneRex
{
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class GameInfoServiceCollection
    {
        public const string Name = "game info service";
    }

    [Collection(GameInfoServiceCollection.Name)]
    public sealed class MPlayerAgentManagerTests : IDisposable
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);
        private readonly AgentServer _agent;
        private readonly MPlayerAgentManager _manager = new MPlayerAgentManager();
        private readonly BlockingCollection<StartGame> _forwarded = new BlockingCollection<StartGame>();
        private readonly object _recipient = new object();

        public MPlayerAgentManagerTests()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _agent = new AgentServer(port);
            MPlayerAgentManager.AgentPort = port;

            var info = GameInfoManager.Instance;
            info.Launcher = info.Launchers.Single();
            info.GameGroups = new List<GameGroup>
            {
                new GameGroup { Games = new List<Game> { new Game { GameId = "G1", AppId = "A1", ServiceEnable = true } } },
                new GameGroup { Games = new List<Game> { new Game { GameId = "G2", AppId = "A2", ServiceEnable = false } } }
            };
            GmfLauncherInfo.Instance.RunningGameService = null;
            Messenger.Default.Register<StartGame>(_recipient, _forwarded.Add);
        }

        public void Dispose()
        {
            Messenger.Default.Unregister(_recipient);
            _manager.ExitAgent();
            _agent.Dispose();
        }

        private async Task ConnectAsync()
        {
            Assert.True(await _manager.ExecuteAgent());
            Assert.True(SpinWait.SpinUntil(() => _manager.IsConnected, Wait) && _agent.WaitForLauncher(Wait), "agent not connected");
        }

        [Fact]
        public async Task AStartRequestOfAnEnabledGameGoesToTheLauncherAndItsResultBackToTheAgent()
        {
            await ConnectAsync();

            _agent.RequestStartGame("A1", 0);

            Assert.True(_forwarded.TryTake(out var request, Wait), "start request not forwarded");
            Assert.Equal("A1", request.AppId);
            Assert.True(_manager.StartGameProcess.IsProcessing);

            _manager.StartGameResponseCode = StartGameResponseCodes.Success;

            Assert.True(_agent.StartGameResponses.TryTake(out var response, Wait), "no response to the agent");
            Assert.Equal("A1", (string)response["appId"]);
            Assert.Equal((int)StartGameResponseCodes.Success, (int)response["code"]);
            Assert.False(_manager.StartGameProcess.IsProcessing);
            Assert.Equal("G1", GmfLauncherInfo.Instance.RunningGameService);
        }

        [Theory]
        [InlineData("A2")]
        [InlineData("A9")]
        public async Task ADisabledOrUnknownGameIsRefusedWithoutReachingTheLauncher(string appId)
        {
            await ConnectAsync();

            _agent.RequestStartGame(appId, 0);

            Assert.True(_agent.StartGameResponses.TryTake(out var response, Wait), "no response to the agent");
            Assert.Equal((int)StartGameResponseCodes.NotInstalledGame, (int)response["code"]);
            Assert.Empty(_forwarded);
        }

        [Fact]
        public async Task AGameThatRunsAlreadyIsAnsweredAsPlaying()
        {
            GmfLauncherInfo.Instance.RunningGameService = "G1";
            await ConnectAsync();

            _agent.RequestStartGame("A1", 0);

            Assert.True(_agent.StartGameResponses.TryTake(out var response, Wait), "no response to the agent");
            Assert.Equal((int)StartGameResponseCodes.PlayingGame, (int)response["code"]);
            Assert.Empty(_forwarded);
        }

        [Fact]
        public async Task WithoutATokenForTheAgentTheAgentIsNotStarted()
        {
            GameInfoManager.Instance.Launcher = new Launcher { Code = "L1", Version = "3.1" };

            await Assert.ThrowsAsync<Exception>(() => _manager.ExecuteAgent());
            Assert.False(_agent.WaitForLauncher(TimeSpan.FromMilliseconds(300)));
        }
    }
}
