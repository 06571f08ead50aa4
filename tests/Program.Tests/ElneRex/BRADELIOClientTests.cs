using System;
using System.Threading.Tasks;
using ElneRex.Services;
using FormulaNetworkPlatform.SDK;
using Xunit;

namespace Program.Tests.ElneRex
{
    public class BRADELIOClientTests
    {
        private static ApiClient Platform()
        {
            var data = NCDataManager.SharedInstance();
            data.BRADELIOApiClient = new ApiClient();
            data.NCStreamerSources.Clear();
            data.NCStreamerSources.Add(new NCStreamerSource { Title = "Game A" });
            data.NCStreamerProviders.Clear();
            data.NCStreamerProviders.Add(new NCStreamerProvider { Title = "ProviderX", Privacys = { ["public"] = "PUBLIC" } });
            data.BRADELIOApiClient.AddAccessToken("ProviderX", "token-1");
            return data.BRADELIOApiClient;
        }

        [Fact]
        public async Task GoingOnAirStartsTheBroadcastUntilStopped()
        {
            var platform = Platform();
            var client = new BRADELIOClient();

            client.BeginBRADELIOStreaming("Game A", "ProviderX", "post", null, "channel-1", "public", "token-1", "desc", "page");
            await client.StreamingStart;
            var videoId = Assert.IsType<StartStreamingResult>(platform.GetLatestResult()).VideoId;
            Assert.NotNull(await platform.PingAsync("token-1", videoId));

            await client.StopStreamingAsync();
            Assert.Null(await platform.PingAsync("token-1", videoId));
        }

        [Fact]
        public void UnknownSourceOrProviderStartsNothing()
        {
            var platform = Platform();
            var client = new BRADELIOClient();

            Assert.Throws<Exception>(() => client.BeginBRADELIOStreaming("Game B", "ProviderX", "post", null, "channel-1", "public", "token-1", "desc", "page"));
            Assert.Throws<Exception>(() => client.BeginBRADELIOStreaming("Game A", "ProviderY", "post", null, "channel-1", "public", "token-1", "desc", "page"));
            Assert.Null(platform.GetLatestResult());
        }
    }
}
