using System;
using System.Threading.Tasks;
using Core;
using ElneRex.Enums;
using ElneRex.Models;
using ElneRex.ViewModels;
using ElneRex.ViewModels.SecondaryAuthentication;
using Fenberia.Infrastructure;
using Formula.Services.ThirdPartySignIn;
using Formula.Services.ThirdPartySignIn.Data;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using NP.Sdk;
using Xunit;

namespace Program.Tests.ElneRex
{
    /// <summary>The waiting window of a third-party sign-in and the result view of a device sign-up.</summary>
    [Collection("StandInPlatform")]
    public class SignInDialogTests : IDisposable
    {
        public SignInDialogTests()
        {
            StandInPlatform.Clear();
        }

        public void Dispose()
        {
            StandInPlatform.Clear();
        }

        [Fact]
        public async Task WaitingWindowClosedUnansweredLeavesTheNextTryOpen()
        {
            var received = new TaskCompletionSource<ThirdPartySignInResultParam>(TaskCreationOptions.RunContinuationsAsynchronously);
            var recipient = new object();
            Messenger.Default.Register<ThirdPartySignInResultParam>(recipient, r => received.TrySetResult(r));
            try
            {
                // The first window was closed before the third party answered; the user tries again.
                new ThirdPartyAuthWaitingWindowViewModel().SetParam(ThirdPartyKind.Google);
                new ThirdPartyAuthWaitingWindowViewModel().SetParam(ThirdPartyKind.Google);
                Assert.True(ThirdPartySignInProvider.Deliver(ThirdPartyKind.Google, JsonConvert.SerializeObject(new ThirdPartySignInResultParam("google-token-9"))));

                var result = await received.Task.WaitAsync(TimeSpan.FromSeconds(10));
                Assert.Equal(ThirdPartySignInResultKind.Success, result.Result);
                Assert.Equal("google-token-9", result.Token);
            }
            finally
            {
                Messenger.Default.Unregister(recipient);
            }
        }

        [Fact]
        public async Task WrongDeviceSignupCodeReachesTheResultViewWithTheServicesCode()
        {
            StandInPlatform.AddAccount(new PlatformAccount { LoginName = "dev", Password = "pw", Email = "dev@example.test", DeviceRegisterCode = "R-1234" });
            StandInPlatform.SignIn("dev", "pw", out _);

            var answer = await new DefaultDeviceAuthService().RegisterAsync("R-0000", "dev@example.test");
            // As DeviceAuthStatusViewModel hands the answer to the result view.
            var view = new DeviceAuthSignupResultViewModel(new DeviceSignupResult { IsSuccess = answer.Success, ErrorCode = answer.ErrorCode, ResultCode = answer.ErrorCode }, new AppInsights());

            Assert.False(view.IsSuccess);
            Assert.False(string.IsNullOrWhiteSpace(view.ErrorCode));
            Assert.NotNull(view.OpenWebToResolveError);
        }
    }
}
