// Stand-in for the platform sign-in service: a session the stand-in platform opened for an account.
using System;

namespace NP.Sdk
{
    public class PlatformSession
    {
        internal PlatformSession(PlatformAccount account)
        {
            Account = account;
        }

        public string Id { get; } = Guid.NewGuid().ToString("N");
        public string SsoToken { get; } = Guid.NewGuid().ToString("N");
        public PlatformAccount Account { get; }
        public bool IpVerified { get; internal set; }
        public bool SecondFactorPassed { get; internal set; }
        public bool Ended { get; internal set; }
        /// <summary>Key of the pending second-factor request, handed out with tokens until the factor is passed.</summary>
        public string SecondaryAuthKey { get; internal set; }

        public bool NeedsSecondFactor => !string.IsNullOrEmpty(Account.SecondFactor) && Account.SecondFactor != "None" && !SecondFactorPassed;

        /// <summary>Open, address confirmed and second factor passed.</summary>
        public bool IsSignedIn => !Ended && IpVerified && !NeedsSecondFactor;
    }
}
