// Stand-in for the platform's OTP service: answers for the account of the stand-in platform's current session.
using System.Threading.Tasks;
using NP.Sdk;

namespace Core
{
    public interface IOtpAuthService
    {
        Task<bool> LoadAsync();

        Task<bool> IsRegisteredAsync();
    }

    public class OtpAuthService : IOtpAuthService
    {
        private static PlatformSession Current
        {
            get
            {
                var s = StandInPlatform.CurrentSession;
                return s == null || s.Ended ? null : s;
            }
        }

        /// <summary>True when the OTP state could be read, i.e. there is a session to read it for.</summary>
        public Task<bool> LoadAsync()
        {
            return Task.FromResult(Current != null);
        }

        /// <summary>Whether the account has an authenticator app set up.</summary>
        public Task<bool> IsRegisteredAsync()
        {
            var a = Current?.Account;
            return Task.FromResult(a != null && a.OtpRegistered && !string.IsNullOrEmpty(a.OtpCode));
        }
    }
}
