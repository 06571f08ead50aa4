// Stand-in for the platform's API gateway: id/password and token sign-in against the stand-in platform's accounts.
// The platform offers the same check under the names the regional validators call.
using System.Threading.Tasks;
using Fenberia.Data;
using NP.Sdk;

namespace Core
{
    public partial class ApiGate
    {
        public Task<ValidateResult> ValidateLoginAccount(string loginName, string password)
        {
            var code = StandInPlatform.SignIn(loginName, password, out var s);
            if (s != null) session = s;
            return Task.FromResult(PlatformAnswers.Validate(code, s, loginName));
        }

        public Task<ValidateResult> ValidateTokenLoginAccount(string authnToken, string providerCode)
        {
            var code = StandInPlatform.SignInWithToken(authnToken, out var s);
            if (s != null) session = s;
            return Task.FromResult(PlatformAnswers.Validate(code, s));
        }

        /// <summary>Checks the session of the last sign-in again (after its IP auth code was confirmed).</summary>
        public Task<ValidateResult> ValidateAsync()
        {
            var code = session == null || session.Ended ? NP.Sdk.Core.NCPlatformErrorCodes.InvalidSession
                : session.IpVerified ? NP.Sdk.Core.NCPlatformErrorCodes.None : NP.Sdk.Core.NCPlatformErrorCodes.IpAuthCodeRequired;
            return Task.FromResult(PlatformAnswers.Validate(code, code == NP.Sdk.Core.NCPlatformErrorCodes.InvalidSession ? null : session));
        }

        public Task<ValidateResult> AuthenticateNetCafe(string loginName, string password) => ValidateLoginAccount(loginName, password);

        public Task<ValidateResult> AuthenticateTokenNetCafe(string authnToken, string providerCode) => ValidateTokenLoginAccount(authnToken, providerCode);

        public Task<ValidateResult> VaildateAccountInformation(string loginName, string password) => ValidateLoginAccount(loginName, password);

        public Task<ValidateResult> VaildateAccountToken(string authnToken, string providerCode) => ValidateTokenLoginAccount(authnToken, providerCode);

        public Task<ValidateResult> ValidatePassportAsync(string loginName, string password) => ValidateLoginAccount(loginName, password);

        public Task<ValidateResult> ValidateGameTokenAsync(string authnToken, string providerCode) => ValidateTokenLoginAccount(authnToken, providerCode);
    }
}
