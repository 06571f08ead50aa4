// Stand-in for the platform's second-factor service: the factors an account has and the check of a code it sent.
using System;
using System.Linq;
using System.Threading.Tasks;
using Fenberia.Data.Enums;
using Fenberia.Data.Models.NPData;
using NP.Sdk;
using NP.Sdk.Core;

namespace Core
{
    public partial class SecondaryAuthService
    {
        private static SecondaryAuthType Parse(string name)
        {
            return Enum.TryParse(name, out SecondaryAuthType t) ? t : SecondaryAuthType.None;
        }

        /// <summary>None once the session passed its second factor (or the account has none).</summary>
        public Task<AccountAuthMode> GetAccountAuthMode(string sessionId)
        {
            var s = Find(sessionId);
            var mode = new AccountAuthMode { AuthenticationMethod = s.NeedsSecondFactor ? Parse(s.Account.SecondFactor) : SecondaryAuthType.None };
            if (s.NeedsSecondFactor)
                mode.AvailableAuthenticationMethods = s.Account.OtherSecondFactors.Select(Parse).Where(t => t != SecondaryAuthType.None).ToList();
            return Task.FromResult(mode);
        }

        /// <summary>
        /// Checks a code sent for the current session: an OTP code against the account's authenticator, an IP auth code
        /// against the mailed one. Null when it does not match.
        /// </summary>
        public Task<SecondaryAuthApproveResult> SendSecondaryAuthResult(string authCode, SecondaryAuthDetail detail)
        {
            var s = StandInPlatform.CurrentSession;
            bool ok = detail?.SecondaryAuthType switch
            {
                SecondaryAuthType.GoogleOTP => StandInPlatform.CheckOtp(s, authCode),
                SecondaryAuthType.IpAuthCode => StandInPlatform.VerifyIpAuthCode(s, authCode) == NCPlatformErrorCodes.None,
                _ => false
            };
            return Task.FromResult(ok ? new SecondaryAuthApproveResult { SessionId = s.Id } : null);
        }
    }
}
