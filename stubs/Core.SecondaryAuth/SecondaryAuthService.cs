// Stand-in for the platform's second-factor service: answers OTP and security-key requests from the stand-in
// platform's accounts (which factor each has, the code its authenticator shows, the answers given to requests).
using System;
using System.Threading.Tasks;
using Fenberia.Data.Models.NPData;
using NP.Sdk;

namespace Core
{
    public abstract partial class SecondaryAuthService
    {
        private static PlatformSession Find(string sessionId)
        {
            return StandInPlatform.FindSession(sessionId) ?? throw new InvalidOperationException("Unknown session.");
        }

        /// <summary>OTP state of the session's account; initial (with the set-up page) while no authenticator is set up.</summary>
        public Task<OtpAuthInfo> SecondaryGetAuthAsync(string sessionId)
        {
            var a = Find(sessionId).Account;
            return Task.FromResult(new OtpAuthInfo { IsInitial = !a.OtpRegistered, Url = a.OtpRegistered ? null : StandInPlatform.OtpRegistrationUrl });
        }

        /// <summary>Opens a new security-key request for a session whose account has a key; null otherwise.</summary>
        public Task<TokenResult> ResendAuthRequest(SecAuthSession secAuthSession)
        {
            var s = StandInPlatform.FindSession(secAuthSession?.SessionId);
            if (s == null || !s.Account.FidoRegistered)
                return Task.FromResult<TokenResult>(null);
            s.Account.FidoApproved = null;
            var token = Guid.NewGuid().ToString("N");
            FidoRequests.Open[token] = s;
            return Task.FromResult(new TokenResult { Token = token });
        }

        /// <summary>
        /// Withdraws an open security-key request, by its token or by the session waiting for its key; false when there
        /// is none.
        /// </summary>
        public Task<bool> CancelSecAuth(string token)
        {
            var s = StandInPlatform.FindSession(token);
            return Task.FromResult(!string.IsNullOrEmpty(token) && (FidoRequests.Open.TryRemove(token, out _) || s != null && s.NeedsSecondFactor && s.Account.FidoRegistered));
        }
    }

    /// <summary>The second-factor service the launcher registers.</summary>
    public class DefaultSecondaryAuthService : SecondaryAuthService
    {
    }
}
