// Stand-in for the platform's API gateway: signs in against the stand-in platform's accounts and answers the IP auth
// code, ban, currency, profile and cafe calls for the session of the last sign-in through this gate, else the one the
// client holds now.
using System.Threading.Tasks;
using Fenberia.Data.Models.NPData;
using NP.Sdk;
using NP.Sdk.Core;

namespace Core
{
    public partial class ApiGate
    {
        private PlatformSession session;
        private ErrorResult lastError;

        private PlatformSession Session => session ?? StandInPlatform.CurrentSession;

        /// <summary>The connection values are kept only as given; the stand-in talks to no server.</summary>
        public ApiGate(string serviceName, object serviceRegion, int regionType, string hardwareId, string apiGateUrlFile, string sdkVersion, int flags, string appName, object launcherVersion, object options)
        {
            ServiceName = serviceName;
            HardwareId = hardwareId;
        }

        public string ServiceName { get; }

        public string HardwareId { get; }

        /// <summary>Gets every failed call of the gate.</summary>
        public ErrorHandlerBase ErrorHandler { get; set; }

        public ErrorResult GetLastError()
        {
            return lastError;
        }

        private bool Fail(NCPlatformErrorCodes code, [System.Runtime.CompilerServices.CallerMemberName] string api = null)
        {
            lastError = new ErrorResult((NPErrorCode)code, code.ToString());
            ErrorHandler?.Handle(new ErrorResultContext(api, new ErrorResult((NPErrorCode)code, code.ToString()), ErrorViewLevel.Log));
            return false;
        }

        private PlatformAccount SignedInAccount(string userId = null, [System.Runtime.CompilerServices.CallerMemberName] string api = null)
        {
            var s = Session;
            if (s == null || !s.IsSignedIn)
            {
                Fail(NCPlatformErrorCodes.InvalidSession, api);
                return null;
            }
            if (userId != null && userId != s.Account.UserId)
            {
                Fail(NCPlatformErrorCodes.AccountNotFound, api);
                return null;
            }
            return s.Account;
        }

        /// <summary>True while the gate's session is still signed in; otherwise the error is kept.</summary>
        public Task<bool> CheckAsync(string value)
        {
            return Task.FromResult(SignedInAccount() != null);
        }

        /// <summary>Ends the gate's session.</summary>
        public Task SignOutAsync()
        {
            if (Session != null)
                StandInPlatform.EndSession(Session.Id);
            session = null;
            return Task.CompletedTask;
        }

        private T Answer<T>(NCPlatformErrorCodes code, [System.Runtime.CompilerServices.CallerMemberName] string api = null) where T : ApiResult, new()
        {
            if (code != NCPlatformErrorCodes.None) Fail(code, api);
            return PlatformAnswers.Api<T>(code);
        }

        public Task<IpAuthCodeResult> SendIpAuthCodeAsync()
        {
            return Task.FromResult(Answer<IpAuthCodeResult>(StandInPlatform.SendIpAuthCode(Session)));
        }

        public Task<VerifyResult> VerifyIpAuthCodeAsync(string ipAuthCode)
        {
            return Task.FromResult(Answer<VerifyResult>(StandInPlatform.VerifyIpAuthCode(Session, ipAuthCode)));
        }

        public Task<SaveIpResult> SaveMyIpAsync()
        {
            return Task.FromResult(Answer<SaveIpResult>(StandInPlatform.SaveIp(Session)));
        }

        public Task<BanResult> GetBanResultAsync(int slotIndex, string appGroupId)
        {
            var a = SignedInAccount();
            return Task.FromResult(a == null ? null : PlatformAnswers.Ban(a, string.IsNullOrEmpty(appGroupId) ? null : appGroupId));
        }

        /// <summary>
        /// Signs in with e-mail and password and returns a token of the new session; null when refused or while the IP auth
        /// code is still to be confirmed (the gate then holds the waiting session).
        /// </summary>
        public Task<TokenResult> GetSteamLoginAsync(string email, string password)
        {
            var code = StandInPlatform.SignIn(email, password, out var s);
            if (s != null) session = s;
            if (code != NCPlatformErrorCodes.None)
            {
                Fail(code);
                return Task.FromResult<TokenResult>(null);
            }
            var token = PlatformAnswers.Token(s, null);
            if (token == null) Fail(NCPlatformErrorCodes.InvalidSession);
            return Task.FromResult(token);
        }

        public Task<InternetCafeResult> GetVaildInTernetCaFeInformation()
        {
            var a = SignedInAccount();
            return Task.FromResult(a == null ? null : PlatformAnswers.Cafe(a));
        }

        public Task<VirtualCurrencyResult> GetVirtualCurrencyAsync(string userId, CurrencyGroups currencyGroups)
        {
            var a = SignedInAccount(userId);
            return Task.FromResult(a == null ? null : PlatformAnswers.Currency(a, currencyGroups.ToString()));
        }

        public Task<GetUserProfileResult> GetUserProfileAsync(string userId)
        {
            var a = SignedInAccount(userId);
            return Task.FromResult(a == null ? null : PlatformAnswers.Profile(a));
        }
    }
}
