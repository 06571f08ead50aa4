// Stand-in for the platform's session client: sign-in and session checks against the stand-in platform.
using System.Threading.Tasks;
using Fenberia.Data;
using NP.Sdk;
using NP.Sdk.Core;

namespace Core
{
    public partial class AuthClient
    {
        /// <summary>Checks the session the client holds.</summary>
        public Task<ValidateResult> ValidateAsync()
        {
            var s = Session;
            var code = s == null ? NCPlatformErrorCodes.InvalidSession : s.IpVerified ? NCPlatformErrorCodes.None : NCPlatformErrorCodes.IpAuthCodeRequired;
            return Task.FromResult(PlatformAnswers.Validate(code, s));
        }

        /// <summary>Signs in with id and password; the client then holds the new session.</summary>
        public Task<ValidateResult> ValidateAsync(string userName, string password)
        {
            var code = StandInPlatform.SignIn(userName, password, out var s);
            if (s != null) session = s;
            return Task.FromResult(PlatformAnswers.Validate(code, s, userName));
        }
    }
}
