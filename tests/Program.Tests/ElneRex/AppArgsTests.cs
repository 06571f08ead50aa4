using System.Collections.Generic;
using System.Linq;
using ElneRex;
using Fenberia.Data;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace Program.Tests.ElneRex
{
    // AppArgs is one instance: the self-update check's test parses too.
    [Collection(Program.Tests.SelfUpdater.US4InfoClientCollection.Name)]
    public class AppArgsTests
    {
        [Fact]
        public void CommandLineReachesProperties()
        {
            AppArgs.Instance.ParseCommandLine(new[] { "/gameid:L1", "/lid:launcher7", "-ServiceRegion=us", "/GlobalVersion:42", "/selfupdate:no", "/useproxy", "/TextLanguage:ko-KR", "/ExitAfterUpdate:no" });

            Assert.Equal("L1", AppArgs.Instance.GameId);
            Assert.Equal("launcher7", AppArgs.Instance.LauncherId);
            Assert.Equal("US", AppArgs.Instance.ServiceRegion);
            Assert.Equal(42, AppArgs.Instance.GlobalVersion);
            Assert.False(AppArgs.Instance.SelfUpdate);
            Assert.True(AppArgs.Instance.AllowProxy);
            Assert.Equal("ko-KR", AppArgs.Instance.Language);
            Assert.False(AppArgs.Instance.AutoExitAfterUpdate);
            Assert.True(AppArgs.Instance.AdminMode);
            Assert.Equal(-1, AppArgs.Instance.ChannelGroupIndex);
        }

        [Fact]
        public void MalformedValueFallsBackAndWarns_UnknownArgumentIsIgnored()
        {
            var warnings = new List<string>();
            var recipient = new object();
            Messenger.Default.Register<string>(recipient, warnings.Add);
            try
            {
                AppArgs.Instance.ParseCommandLine(new[] { "/nosuchoption:1", "/:orphan", "/ChannelGroupIndex:two", "/gameid:L2" });
            }
            finally
            {
                Messenger.Default.Unregister(recipient);
            }

            Assert.Equal(-1, AppArgs.Instance.ChannelGroupIndex);
            Assert.Equal("L2", AppArgs.Instance.GameId);
            Assert.Equal(new[] { "Invalid value (two) is passed to the ChannelGroupIndex option." }, warnings.Where(w => w.EndsWith(" option.")));
        }

        [Fact]
        public void NxqaWithoutAdminModeKeepsSelfUpdate()
        {
            AppArgs.Instance.ParseCommandLine(new[] { "/ServiceNetwork:nxqa", "/admin:no", "/selfupdate:no" });

            Assert.Equal(ServiceNetworks.NXQA, AppArgs.Instance.ServiceNetwork);
            Assert.False(AppArgs.Instance.AdminMode);
            Assert.True(AppArgs.Instance.SelfUpdate);
        }
    }
}
