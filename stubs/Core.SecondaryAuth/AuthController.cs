// Stand-in for the platform's FIDO sign-in controller: waits for the answer of the session's security key.
using System;
using System.Net;
using System.Threading;
using Fenberia.Data.Models.NPData;
using NP.Sdk;

namespace Core
{
    public class AuthController
    {
        /// <summary>How often the key's answer is looked at while waiting.</summary>
        public static TimeSpan PollInterval { get; set; } = TimeSpan.FromMilliseconds(50);

        /// <summary>
        /// Blocks until the account's security key answers or timeoutSeconds pass: OK (second factor passed) when
        /// approved, Forbidden when declined, RequestTimeout when nobody answered, Unauthorized for an unknown session
        /// or request token, NotFound when the account has no key. Cancelling throws TaskCanceledException, as a cancelled HTTP wait does.
        /// </summary>
        public BaseResponseResult<HttpStatusCode> AuthSession(string sessionId, int timeoutSeconds, CancellationToken cancellationToken)
        {
            var s = StandInPlatform.FindSession(sessionId) ?? (FidoRequests.Open.TryGetValue(sessionId ?? string.Empty, out var r) ? r : null);
            if (s == null)
                return new BaseResponseResult<HttpStatusCode> { HttpCode = HttpStatusCode.Unauthorized };
            if (!s.Account.FidoRegistered)
                return new BaseResponseResult<HttpStatusCode> { HttpCode = HttpStatusCode.NotFound };
            var end = DateTime.UtcNow.AddSeconds(timeoutSeconds);
            while (true)
            {
                if (cancellationToken.IsCancellationRequested) throw new System.Threading.Tasks.TaskCanceledException();
                var answer = s.Account.FidoApproved;
                if (answer == true)
                {
                    StandInPlatform.PassSecondFactor(s);
                    return new BaseResponseResult<HttpStatusCode> { HttpCode = HttpStatusCode.OK };
                }
                if (answer == false)
                    return new BaseResponseResult<HttpStatusCode> { HttpCode = HttpStatusCode.Forbidden };
                if (DateTime.UtcNow >= end)
                    return new BaseResponseResult<HttpStatusCode> { HttpCode = HttpStatusCode.RequestTimeout };
                cancellationToken.WaitHandle.WaitOne(PollInterval);
            }
        }
    }
}
