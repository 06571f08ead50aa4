// Stand-in for the platform client library: a third-party sign-in in an external browser. No browser is opened; the
// sign-in waits until the stand-in third-party service delivers the outcome for its kind (Deliver/DeliverFailure),
// or until it is cancelled.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using Formula.Services.ThirdPartySignIn.Data;

namespace Formula.Services.ThirdPartySignIn
{
    public class ThirdPartySignInProvider : IDisposable
    {
        private static readonly ConcurrentDictionary<ThirdPartyKind, TaskCompletionSource<ThirdPartySignInResult>> waiting =
            new ConcurrentDictionary<ThirdPartyKind, TaskCompletionSource<ThirdPartySignInResult>>();

        private readonly Action<IDictionary<string, string>> trace;
        private TaskCompletionSource<ThirdPartySignInResult> pending;

        private ThirdPartySignInProvider(string appId, string redirectUrl, ThirdPartyKind kind, Rectangle window, Action<IDictionary<string, string>> trace, IList<ExternalBrowserKind> browsers)
        {
            AppId = appId;
            RedirectUrl = redirectUrl;
            Kind = kind;
            Window = window;
            Browsers = browsers;
            this.trace = trace;
        }

        public string AppId { get; }
        public string RedirectUrl { get; }
        public ThirdPartyKind Kind { get; }
        public Rectangle Window { get; }
        public IList<ExternalBrowserKind> Browsers { get; }
        public string ErrorMessage { get; private set; }

        public static ThirdPartySignInProvider Create(string appId, string redirectUrl, ThirdPartyKind kind, Rectangle window, Action<IDictionary<string, string>> trace, IList<ExternalBrowserKind> browsers)
        {
            return new ThirdPartySignInProvider(appId, redirectUrl, kind, window, trace, browsers);
        }

        /// <summary>True while a sign-in of that kind waits for its outcome.</summary>
        public static bool IsWaiting(ThirdPartyKind kind) => waiting.ContainsKey(kind);

        /// <summary>The third-party service completes the waiting sign-in of that kind with the platform's result message.</summary>
        public static bool Deliver(ThirdPartyKind kind, string originalMessageData)
        {
            return waiting.TryRemove(kind, out var tcs)
                && tcs.TrySetResult(new ThirdPartySignInResult { Status = ThirdPartySignInStatus.Success, OriginalMessageData = originalMessageData });
        }

        /// <summary>The third-party service ends the waiting sign-in of that kind with an error code and text.</summary>
        public static bool DeliverFailure(ThirdPartyKind kind, int resultCode, string resultValue)
        {
            return waiting.TryRemove(kind, out var tcs)
                && tcs.TrySetResult(new ThirdPartySignInResult { Status = ThirdPartySignInStatus.Failed, ResultCode = resultCode, ResultValue = resultValue });
        }

        public async Task<ThirdPartySignInResult> SignInAsync(CancellationToken cancellationToken)
        {
            var tcs = pending = new TaskCompletionSource<ThirdPartySignInResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            // A new try replaces one of that kind still waiting (its window closed unanswered): that one ends as cancelled.
            waiting.AddOrUpdate(Kind, tcs, (kind, old) => { old.TrySetCanceled(); return tcs; });
            trace?.Invoke(new Dictionary<string, string> { { "kind", Kind.ToString() }, { "appId", AppId ?? string.Empty } });
            using (cancellationToken.Register(() => { Withdraw(tcs); tcs.TrySetCanceled(cancellationToken); }))
            {
                var result = await tcs.Task.ConfigureAwait(false);
                if (!result.IsSuccess) ErrorMessage = result.ResultValue;
                return result;
            }
        }

        private void Withdraw(TaskCompletionSource<ThirdPartySignInResult> tcs)
        {
            if (tcs != null)
                waiting.TryRemove(new KeyValuePair<ThirdPartyKind, TaskCompletionSource<ThirdPartySignInResult>>(Kind, tcs));
        }

        /// <summary>A sign-in still waiting is withdrawn and ends as cancelled.</summary>
        public void Dispose()
        {
            Withdraw(pending);
            pending?.TrySetCanceled();
        }
    }
}
