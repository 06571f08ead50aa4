using System;
using System.Threading;
using System.Threading.Tasks;
using Core;
using ElneRex.ViewModels;
using Fenberia.Data.Enums;
using Fenberia.Data.Models.NPData;
using NP.Sdk;
using Xunit;

namespace Program.Tests.ElneRex
{
    /// <summary>The wait for the security key's answer that the FIDO window runs (LauncherServiceLocator).</summary>
    [Collection("StandInPlatform")]
    public class FidoAuthenticationTests : IDisposable
    {
        private readonly PlatformSession _session;

        public FidoAuthenticationTests()
        {
            StandInPlatform.Clear();
            StandInPlatform.AddAccount(new PlatformAccount { LoginName = "tester", Password = "pw", SecondFactor = "Fido", FidoRegistered = true });
            StandInPlatform.SignIn("tester", "pw", out _session);
        }

        public void Dispose()
        {
            StandInPlatform.Clear();
        }

        [Fact]
        public async Task KeyApprovedWhileWaitingPassesTheSecondFactor()
        {
            var wait = new LauncherServiceLocator().RequestAuthenticateFidoAsync(_session.Id, 10, CancellationToken.None);
            StandInPlatform.AnswerFido("tester", true);

            Assert.Equal(SecAuthResult.Authenticated, await wait);
            Assert.True(_session.IsSignedIn);
        }

        [Fact]
        public async Task KeyNobodyAnswersTimesOutAndTheSignInWaits()
        {
            Assert.Equal(SecAuthResult.AuthenticationTimeout, await new LauncherServiceLocator().RequestAuthenticateFidoAsync(_session.Id, 1, CancellationToken.None));
            Assert.False(_session.IsSignedIn);
        }

        [Fact]
        public async Task KeyDeclinedFails()
        {
            StandInPlatform.AnswerFido("tester", false);

            Assert.Equal(SecAuthResult.AuthenticationFail, await new LauncherServiceLocator().RequestAuthenticateFidoAsync(_session.Id, 10, CancellationToken.None));
            Assert.False(_session.IsSignedIn);
        }

        [Fact]
        public async Task CancelledWaitEndsAsTheCanceledTaskTheWindowCatches()
        {
            using (var cts = new CancellationTokenSource())
            {
                var wait = new LauncherServiceLocator().RequestAuthenticateFidoAsync(_session.Id, 10, cts.Token);
                cts.Cancel();

                await Assert.ThrowsAsync<TaskCanceledException>(() => wait);
            }
            Assert.False(_session.IsSignedIn);
        }
    }
}
