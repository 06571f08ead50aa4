using System;
using System.Reflection;
using System.Threading.Tasks;
using ElneRex.Models;
using Fenberia.Data;
using Fenberia.Data.Models.NPData;
using NP.Sdk;
using NP.Sdk.Core;
using Xunit;

namespace Program.Tests.ElneRex
{
    [Collection("StandInPlatform")]
    public class MyProfileServiceTests
    {
        private static PlatformSession SignIn(PlatformAccount account)
        {
            account.LoginName = "profile-" + Guid.NewGuid().ToString("N");
            account.Password = "pw";
            StandInPlatform.AddAccount(account);
            Assert.Equal(NCPlatformErrorCodes.None, StandInPlatform.SignIn(account.LoginName, "pw", out PlatformSession session));
            // the launcher keeps its last sign-in in an internal holder
            typeof(MyProfile).Assembly.GetType("Core.LoginResultHolder").GetField("LastLoginResult", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, new LoginResult { SessionId = session.Id, UserId = account.UserId, UserName = account.UserName });
            return session;
        }

        [Fact]
        public async Task SignedInProfileCarriesNameAndSummedBalances()
        {
            var account = new PlatformAccount { UserName = "Rowan" };
            account.Balances["coin"] = 100;
            account.Balances["bonus"] = 250;
            SignIn(account);

            MyProfile profile = await MyProfileProvider.Create(ServiceRegion.NCS).GetMyProfile();

            Assert.Equal("Rowan", profile.NickName);
            Assert.Equal("350", profile.NCoin);
        }

        [Fact]
        public async Task EndedSessionGetsNoBalanceReplyAndShowsZero()
        {
            var account = new PlatformAccount { UserName = "Ada" };
            account.Balances["coin"] = 40;
            PlatformSession session = SignIn(account);
            StandInPlatform.EndSession(session.Id);

            MyProfile profile = await new MyProfileService().GetMyProfile();

            Assert.Equal("Ada", profile.NickName);
            Assert.Equal("0", profile.NCoin);
        }
    }
}
