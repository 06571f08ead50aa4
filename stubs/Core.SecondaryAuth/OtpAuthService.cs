// Stand-in for the platform's OTP service: whether the current session's account has an authenticator app set up.
using System.Threading.Tasks;
using NP.Sdk;

namespace Core
{
    public interface IOtpAuthService
    {
        Task<bool> LoadAsync();
    }

    public class OtpAuthService : IOtpAuthService
    {
        public Task<bool> LoadAsync()
        {
            var s = StandInPlatform.CurrentSession;
            return Task.FromResult(s != null && !s.Ended && s.Account.OtpRegistered && !string.IsNullOrEmpty(s.Account.OtpCode));
        }
    }
}
