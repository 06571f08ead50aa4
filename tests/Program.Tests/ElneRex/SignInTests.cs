using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core;
using ElneRex;
using ElneRex.Enums;
using ElneRex.Models;
using ElneRex.ViewModels;
using Fenberia.Data;
using Fenberia.Data.Enums;
using Fenberia.Data.Models.NPData;
using GalaSoft.MvvmLight.Ioc;
using Fenberia.Infrastructure;
using Formula.Services.ThirdPartySignIn;
using Formula.Services.ThirdPartySignIn.Data;
using Newtonsoft.Json;
using NP.Sdk;
using NP.Sdk.Core;
using Xunit;

namespace Program.Tests.ElneRex
{
    /// <summary>The stand-in platform is shared by the process, so these tests do not run in parallel.</summary>
    [CollectionDefinition("StandInPlatform", DisableParallelization = true)]
    public class StandInPlatformCollection
    {
    }

    [Collection("StandInPlatform")]
    public class SignInTests : IDisposable
    {
        private readonly PlatformAccount account;

        public SignInTests()
        {
            StandInPlatform.Clear();
            Launcher.Instance = new Launcher();
            if (!SimpleIoc.Default.IsRegistered<IAppInsights>()) SimpleIoc.Default.Register<IAppInsights, AppInsights>();
            account = new PlatformAccount { LoginName = "mia@example.test", Password = "pw-1", UserName = "Mia" };
            StandInPlatform.AddAccount(account);
        }

        public void Dispose()
        {
            StandInPlatform.Clear();
        }

        private static ApiGate NewGate() => new ApiGate("ElneRex", null, 0, "hw", "url.txt", "1_6_1_0", 0, "ElneRex", null, null);

        private static NPErrorCode Code(NCPlatformErrorCodes code) => (NPErrorCode)code;

        /// <summary>The launcher's facade over the sign-in service, for a game of the default region.</summary>
        private static LauncherServiceLocator NewLocator() => new LauncherServiceLocator { ContextGame = new Game { ServiceName = "ElneRex", AppId = "L1", ServiceRegion = ServiceRegion.NCS } };

        /// <summary>A sample account of the stand-in platform's shipped data file, as the sign-in window signs in.</summary>
        [Fact]
        public async Task GoodIdAndPasswordSignIn()
        {
            var result = await NewLocator().LoginAsync("player@example.test", "player-pass");

            Assert.Equal(ValidateResultStatus.Success, result.Status);
            Assert.Equal(SecondaryAuthType.None, result.SecondaryAuthType);
            Assert.Equal(StandInPlatform.FindAccount("player@example.test").UserId, result.LoginResult.UserId);
            Assert.Null(result.LoginResult.Error);
            Assert.True(StandInPlatform.CurrentSession.IsSignedIn);
        }

        [Fact]
        public async Task SignOutClearsTheSession()
        {
            var locator = NewLocator();
            await locator.LoginAsync("mia@example.test", "pw-1");

            Assert.True(await locator.SignOutAsync());
            Assert.Null(StandInPlatform.CurrentSession);
            Assert.False(await locator.CheckValidation());
        }

        [Fact]
        public async Task AccountNeedingIpCodeGetsOne_OnlyTheRightCodeLetsItIn()
        {
            account.NeedsIpAuthCode = true;
            var locator = NewLocator();

            var first = await locator.LoginAsync("mia@example.test", "pw-1");
            Assert.Equal(SecondaryAuthType.IpAuthCode, first.SecondaryAuthType);

            Assert.Equal(ApiResultStatus.Success, (await locator.SendIpAuthCodeAsync()).Status);
            string mailed = Assert.Single(account.MailedIpAuthCodes);

            var wrong = await locator.VerifyIpAuthCodeAsync(mailed == "000000" ? "111111" : "000000");
            Assert.Equal(ApiResultStatus.Failure, wrong.Status);
            Assert.Equal(SecondaryAuthType.IpAuthCode, (await locator.ResumeLoginAsync()).SecondaryAuthType);
            Assert.False(StandInPlatform.CurrentSession.IsSignedIn);

            Assert.Equal(ApiResultStatus.Success, (await locator.VerifyIpAuthCodeAsync(mailed)).Status);
            var after = await locator.ResumeLoginAsync();
            Assert.Equal(ValidateResultStatus.Success, after.Status);
            Assert.Equal(SecondaryAuthType.None, after.SecondaryAuthType);
            Assert.True(StandInPlatform.CurrentSession.IsSignedIn);
        }

        [Fact]
        public async Task TokenFromTheCommandLineSignsIn()
        {
            account.AuthTokens.Add("cmd-token-7");
            var args = new[] { "/gameid:L1", "/ExAuthnToken:cmd-token-7" }.ParseToDictionary();

            var result = await NewLocator().LoginWithSocialMediaAsync(args["ExAuthnToken"]);
            var unknown = await NewLocator().LoginWithSocialMediaAsync("other-token");

            Assert.Equal(ValidateResultStatus.Success, result.Status);
            Assert.Equal(account.UserId, result.LoginResult.UserId);
            Assert.Equal(ValidateResultStatus.Failed, unknown.Status);
        }

        [Fact]
        public async Task ThirdPartyResultMessageCompletesTheSignIn()
        {
            account.AuthTokens.Add("google-token-3");
            using var provider = ThirdPartySignInProvider.Create("app", "http://127.0.0.1/return", ThirdPartyKind.Google, Rectangle.Empty, null, null);
            var waiting = provider.SignInAsync(CancellationToken.None);
            Assert.True(ThirdPartySignInProvider.Deliver(ThirdPartyKind.Google, JsonConvert.SerializeObject(new ThirdPartySignInResultParam("google-token-3"))));

            var message = JsonConvert.DeserializeObject<ThirdPartySignInResultParam>((await waiting).OriginalMessageData);
            var result = await new NCSAccountValidator().ValidateTokenLoginAccount(message.Token, "google", NewGate());

            Assert.Equal(ThirdPartySignInResultKind.Success, message.Result);
            Assert.Equal(ValidateResultStatus.Success, result.Status);
            Assert.True(StandInPlatform.CurrentSession.IsSignedIn);
        }
    }
}
