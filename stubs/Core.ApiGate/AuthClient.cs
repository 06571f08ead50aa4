// Stand-in for the platform's session client: answers token, ban, role, profile, agreement and SSO calls for the
// stand-in platform session it was given (or the one the client holds now), and raises Kicked when that session ends.
using System;
using System.Threading.Tasks;
using Fenberia.Data.Models.NPData;
using NP.Sdk;
using NP.Sdk.Core;

namespace Core
{
    public partial class AuthClient : IDisposable
    {
        private readonly string givenSessionId;
        private PlatformSession session;
        private ErrorResult lastError;

        /// <summary>An empty session id means the session the client holds now; null names none.</summary>
        public AuthClient(string host, string port, string sessionId, int userAccountType, int timeout)
        {
            Host = host;
            Port = port;
            givenSessionId = sessionId;
            StandInPlatform.SessionEnded += OnSessionEnded;
        }

        public string Host { get; }

        public string Port { get; }

        public event SessionChangedHandler Kicked;

        private PlatformSession Session
        {
            get
            {
                if (session == null || session.Ended)
                    session = givenSessionId == string.Empty ? StandInPlatform.CurrentSession : StandInPlatform.FindSession(givenSessionId);
                return session;
            }
        }

        private PlatformAccount SignedInAccount()
        {
            var s = Session;
            if (s == null || !s.IsSignedIn)
            {
                lastError = new ErrorResult((NPErrorCode)NCPlatformErrorCodes.InvalidSession, NCPlatformErrorCodes.InvalidSession.ToString());
                return null;
            }
            return s.Account;
        }

        public ErrorResult GetLastError()
        {
            return lastError;
        }

        /// <summary>Clears the error of the previous call.</summary>
        public void Prepare()
        {
            lastError = null;
        }

        public BanResult GetBans(int appGroupId)
        {
            var a = SignedInAccount();
            return a == null ? null : PlatformAnswers.Ban(a, appGroupId.ToString());
        }

        public TokenResult GetToken(string appId, string sessionId)
        {
            var s = string.IsNullOrEmpty(sessionId) ? Session : StandInPlatform.FindSession(sessionId);
            return PlatformAnswers.Token(s, appId);
        }

        public Task<TokenResult> GetTokenAsync(string appId)
        {
            return Task.FromResult(GetToken(appId, string.Empty));
        }

        /// <summary>The return URL with the session's sign-on token; null without a signed-in session.</summary>
        public string TryMakeSSOUrl(string returnUrl, string sessionId, object userAccountType = null, string extra = "", bool forced = true)
        {
            var s = string.IsNullOrEmpty(sessionId) ? Session : StandInPlatform.FindSession(sessionId);
            if (string.IsNullOrEmpty(returnUrl) || s == null || !s.IsSignedIn)
                return null;
            return returnUrl + (returnUrl.Contains("?") ? "&" : "?") + "ssoToken=" + Uri.EscapeDataString(s.SsoToken);
        }

        public InternetCafeResult GetICafe()
        {
            var a = SignedInAccount();
            return a == null ? null : PlatformAnswers.Cafe(a);
        }

        /// <summary>Balances of every currency group; without needNPoint only the first group.</summary>
        public VirtualCurrencyResult GetVirtualCurrency(bool needNPoint)
        {
            var a = SignedInAccount();
            if (a == null) return null;
            var all = PlatformAnswers.Currency(a, null);
            if (!needNPoint && all.Balances.Count > 1)
                all.Balances = new System.Collections.Generic.List<BalanceInfo> { all.Balances[0] };
            return all;
        }

        public GetUserProfileResult GetUserProfile()
        {
            var a = SignedInAccount();
            return a == null ? null : PlatformAnswers.Profile(a);
        }

        public MarketAgreeResult SetMarketAgree(string appId)
        {
            var a = SignedInAccount();
            if (a == null) return null;
            a.MarketAgreed = true;
            return new MarketAgreeResult { Result = true, AppId = appId };
        }

        public bool GetMarketAgreeStatus(string userId)
        {
            var a = SignedInAccount();
            return a != null && a.UserId == userId && a.MarketAgreed;
        }

        public GetUserRolesResult GetUserRoles(string appId, string appGroupId)
        {
            return PlatformAnswers.Roles(Session);
        }

        public bool AddStampMissionLog(string crossPromotionAppGroupCode, string crossPromotionMissionKey)
        {
            var a = SignedInAccount();
            if (a == null || string.IsNullOrEmpty(crossPromotionMissionKey)) return false;
            a.StampMissionLogs.Add(crossPromotionAppGroupCode + "/" + crossPromotionMissionKey);
            return true;
        }

        public GamePlayAgreementResult GetGamePlayAgreement(string appId)
        {
            var a = SignedInAccount();
            return a == null ? null : PlatformAnswers.Agreement(a, appId);
        }

        /// <summary>The id of the stand-in session the given id names; null for an unknown one.</summary>
        public Task<string> tokenConvert(string sid)
        {
            return Task.FromResult(StandInPlatform.FindSession(sid)?.Id);
        }

        public Task<GamePlayAgreementResult> GamePlayAgreement(string appId)
        {
            return Task.Run(() => GetGamePlayAgreement(appId));
        }

        public ErrorResult GetLastFriendlyState()
        {
            return lastError;
        }

        private void OnSessionEnded(PlatformSession ended)
        {
            if (ended != null && ended == session)
                Kicked?.Invoke(this, new SessionChangedEventArgs(ended.Id));
        }

        public void Dispose()
        {
            StandInPlatform.SessionEnded -= OnSessionEnded;
            session = null;
        }
    }
}
