using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core;
using ElneRex.Common;
using ElneRex.Services;
using ElneRex.ViewModels;
using Fenberia.Data;
using Fenberia.Data.Enums;
using Fenberia.Data.Models.NPData;
using Fenberia.Data.Models.NPData.DeviceAuth;
using Fenberia.Infrastructure;
using GalaSoft.MvvmLight.Messaging;
using NP.Sdk;
using Xunit;

namespace Program.Tests.ElneRex
{
    [Collection("StandInPlatform")]
    public class SecondaryAuthControllerTests : IDisposable
    {
        private class Events : IAppInsights
        {
            public readonly List<(string Name, IDictionary<string, string> Properties)> Tracked = new List<(string, IDictionary<string, string>)>();
            public void TrackPageView(string pageViewName) { }
            public void TrackPageView(string pageViewName, IEnumerable<KeyValuePair<string, string>> values) { }
            public void TrackEvent(string eventName, IDictionary<string, string> properties = null) => Tracked.Add((eventName, properties));
            public void TrackException(Exception ex, IDictionary<string, string> properties = null) { }
            public void SetCustomProperty(string name, string value) { }
        }

        /// <summary>The user at the prompt of one factor: answers with a code, or with nothing.</summary>
        private class User : IAuthenticator
        {
            private readonly SecondaryAuthService _service;
            private readonly string _code;
            public readonly List<string> AskedFor = new List<string>();

            public User(SecondaryAuthType type, SecondaryAuthService service, string code, bool canNext = false)
            {
                AuthType = type;
                _service = service;
                _code = code;
                CanNext = canNext;
            }

            public SecondaryAuthType AuthType { get; }
            public bool CanNext { get; }

            public async Task<bool> AuthenticateAsync(SecondaryAuthContext context)
            {
                AskedFor.Add(context.SessionId + "/" + context.CurrentAuth);
                if (_code == null) return false;
                var answer = await _service.SendSecondaryAuthResult(_code, new SecondaryAuthDetail { SecondaryAuthType = AuthType });
                return answer != null;
            }
        }

        /// <summary>What the sign-in flow stored of the signed-in user.</summary>
        private class SignedIn : ILauncherServiceProvider
        {
            public LoginResult LoginResult { get; set; }
            public Task<IEnumerable<MyRoles>> GetLauncherRolesAsync() => throw new NotSupportedException();
            public Task<IList<GameGroup>> GetGameGroupAsync(bool needRefresh = false, Predicate<Game> gamefilter = null) => throw new NotSupportedException();
            public Task<string> tokenConvert(string sid) => throw new NotSupportedException();
        }

        private readonly SecondaryAuthService _service = new DefaultSecondaryAuthService();
        private readonly Events _events = new Events();
        private readonly SignedIn _signedIn = new SignedIn();

        public SecondaryAuthControllerTests()
        {
            StandInPlatform.Clear();
        }

        public void Dispose()
        {
            StandInPlatform.Clear();
        }

        private PlatformSession SignIn(string secondFactor, params string[] others)
        {
            var account = new PlatformAccount { LoginName = "tester", Password = "pw", SecondFactor = secondFactor, OtpCode = "482913" };
            account.OtherSecondFactors.AddRange(others);
            StandInPlatform.AddAccount(account);
            StandInPlatform.SignIn("tester", "pw", out var session);
            return session;
        }

        private SecondaryAuthController Controller(params IAuthenticator[] authenticators)
        {
            return new SecondaryAuthController(_service, new AuthenticatorFactory(authenticators), _events, _signedIn);
        }

        [Fact]
        public async Task AccountWithoutSecondFactorGoesStraightThrough()
        {
            var session = SignIn(null);

            Assert.True(await Controller().AuthenticateAsync(session.Id));
            Assert.True(session.IsSignedIn);
            Assert.Empty(_events.Tracked);
        }

        [Fact]
        public async Task OtpAccountIsAskedForItsCodeAndPassesWithTheRightOne()
        {
            var session = SignIn("GoogleOTP");
            var user = new User(SecondaryAuthType.GoogleOTP, _service, "482913");
            // The launch hands over the key its token carried, not the session id.
            string key = session.SecondaryAuthKey;

            Assert.True(await Controller(user).AuthenticateAsync(key));

            Assert.Equal(new[] { key + "/GoogleOTP" }, user.AskedFor);
            Assert.True(session.IsSignedIn);
            var tracked = Assert.Single(_events.Tracked);
            Assert.Equal("SecondaryAuthController-attempted", tracked.Name);
            Assert.Equal("GoogleOTP", tracked.Properties["Auth Method"]);
        }

        [Fact]
        public async Task OtpAccountPassesThroughTheOtpAuthenticatorWithTheCodeEnteredOnItsPage()
        {
            var session = SignIn("GoogleOTP");
            var page = new object();
            // The user enters the code once the authenticator raises the second-factor view.
            Messenger.Default.Register<SecondaryAuthMessage>(page, m => _service.SendSecondaryAuthResult("482913", new SecondaryAuthDetail { SecondaryAuthType = SecondaryAuthType.GoogleOTP }).Wait());
            try
            {
                Assert.True(await Controller(new GoogleOtpAuthenticator(_service)).AuthenticateAsync(session.Id));
            }
            finally
            {
                Messenger.Default.Unregister<SecondaryAuthMessage>(page);
            }

            Assert.True(session.IsSignedIn);
        }

        [Fact]
        public async Task WrongOtpCodeFailsOnceTheAttemptsAreUsedUp()
        {
            var session = SignIn("GoogleOTP");
            var user = new User(SecondaryAuthType.GoogleOTP, _service, "000000");

            Assert.False(await Controller(user).AuthenticateAsync(session.Id, times: 2));

            Assert.Equal(2, user.AskedFor.Count);
            Assert.False(session.IsSignedIn);
            Assert.Equal("SecondaryAuthController-times out of range", Assert.Single(_events.Tracked).Name);
        }

        [Fact]
        public async Task FactorThatAllowsFallbackHandsOverToTheAccountsNextFactor()
        {
            var session = SignIn("Fido", "GoogleOTP");
            var key = new User(SecondaryAuthType.Fido, _service, null, canNext: true);
            var otp = new User(SecondaryAuthType.GoogleOTP, _service, "482913");

            Assert.True(await Controller(key, otp).AuthenticateAsync(session.Id));

            Assert.Single(key.AskedFor);
            Assert.Equal(new[] { session.Id + "/GoogleOTP" }, otp.AskedFor);
        }

        [Fact]
        public async Task FactorWithoutFallbackStopsAtItsFailure()
        {
            var session = SignIn("Fido", "GoogleOTP");
            var key = new User(SecondaryAuthType.Fido, _service, null);
            var otp = new User(SecondaryAuthType.GoogleOTP, _service, "482913");

            Assert.False(await Controller(key, otp).AuthenticateAsync(session.Id));

            Assert.Empty(otp.AskedFor);
            Assert.False(session.IsSignedIn);
        }

        private class ClosedPrompt : IAuthenticator
        {
            public SecondaryAuthType AuthType => SecondaryAuthType.Fido;
            public bool CanNext => true;
            public Task<bool> AuthenticateAsync(SecondaryAuthContext context) => throw new TaskCanceledException();
        }

        [Fact]
        public async Task PromptClosedByTheUserEndsTheSignInAsFailed()
        {
            var session = SignIn("Fido", "GoogleOTP");
            var otp = new User(SecondaryAuthType.GoogleOTP, _service, "482913");

            Assert.False(await Controller(new ClosedPrompt(), otp).AuthenticateAsync(session.Id));

            Assert.Empty(otp.AskedFor);
        }

        [Fact]
        public async Task FactorWithNoAuthenticatorRegisteredIsAnError()
        {
            var session = SignIn("DeviceSecondaryAuth");

            await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => Controller().AuthenticateAsync(session.Id));
        }

        /// <summary>Approval given on the account's registered device, sent for the user of the context.</summary>
        private class DeviceApproval : IAuthenticator
        {
            private readonly DeviceAuthService _device = new DefaultDeviceAuthService();
            public SecondaryAuthType AuthType => SecondaryAuthType.DeviceSecondaryAuth;
            public bool CanNext => false;

            public async Task<bool> AuthenticateAsync(SecondaryAuthContext context)
            {
                var state = await _device.GetCurrentAuthenticationStateAsync();
                var detail = new DeviceAuthDetail { AuthType = AuthType, FromDeviceId = _device.FromDeviceId, AuthRequest = state.Data };
                return await _device.ApproveSecondaryAuthAsync(context.UserId, detail) != null;
            }
        }

        [Fact]
        public async Task DeviceApprovalIsSentForTheSignedInUser()
        {
            var session = SignIn("DeviceSecondaryAuth");
            session.Account.Devices.Add(StandInPlatform.DeviceId);
            session.Account.DeviceApproved = true;
            var controller = Controller(new DeviceApproval());

            Assert.False(await controller.AuthenticateAsync(session.Id));

            _signedIn.LoginResult = new LoginResult { SessionId = session.Id, UserId = session.Account.UserId };
            Assert.True(await controller.AuthenticateAsync(session.Id));
            Assert.True(session.IsSignedIn);
        }
    }
}
