// Stand-in for the platform's gateway: turns the stand-in platform's state into the result types the launcher reads.
using System;
using System.Collections.Generic;
using System.Linq;
using Fenberia.Data.Models.NPData;
using NP.Sdk;
using NP.Sdk.Core;

namespace Core
{
    internal static partial class PlatformAnswers
    {
        public const int OkCode = 200;

        public static T Api<T>(NCPlatformErrorCodes code) where T : ApiResult, new()
        {
            return new T
            {
                Status = code == NCPlatformErrorCodes.None ? ApiResultStatus.Success : ApiResultStatus.Failure,
                Error = new NPResponse(code == NCPlatformErrorCodes.None ? OkCode : (int)code, code.ToString())
            };
        }

        public static LoginResult Login(PlatformSession session, NCPlatformErrorCodes code)
        {
            if (session == null)
                return new LoginResult { Error = new ErrorResult((NPErrorCode)code, code.ToString()) };
            var a = session.Account;
            return new LoginResult
            {
                SessionId = session.Id,
                PlayPcClientSessionId = session.Id,
                PlaySsoSessionId = session.SsoToken,
                UserId = a.UserId,
                UserName = a.UserName,
                Email = a.Email,
                Account = new LoginAccount { Id = a.UserId, Name = a.UserName },
                Error = code == NCPlatformErrorCodes.None || code == NCPlatformErrorCodes.IpAuthCodeRequired ? null : new ErrorResult((NPErrorCode)code, code.ToString())
            };
        }

        public static BanResult Ban(PlatformAccount a, string appGroupId)
        {
            if (a.IsBanned(DateTime.Now))
                return new BanResult { IsBanned = true, Reason = a.BanReason, EndTime = a.BanEndTime };
            if (appGroupId != null && a.GameBans.TryGetValue(appGroupId, out var reason))
                return new BanResult { IsBanned = true, Reason = reason };
            return new BanResult { IsBanned = false };
        }

        /// <summary>A token for the app, or the pending second-factor key; null when the session may not have one.</summary>
        public static TokenResult Token(PlatformSession session, string appId)
        {
            if (session == null || session.Ended || !session.IpVerified || session.Account.IsBanned(DateTime.Now))
                return null;
            if (session.NeedsSecondFactor)
                return new TokenResult { SecondaryAuthKey = session.SecondaryAuthKey, Nickname = session.Account.UserName };
            var token = StandInPlatform.IssueToken(session, appId);
            return token == null ? null : new TokenResult { Token = token, Code = token, Nickname = session.Account.UserName };
        }

        public static VirtualCurrencyResult Currency(PlatformAccount a, string group)
        {
            var balances = a.Balances.Where(b => group == null || string.Equals(b.Key, group, StringComparison.OrdinalIgnoreCase))
                .Select(b => new BalanceInfo { CurrencyGroup = b.Key, Balance = b.Value, Total = b.Value }).ToList();
            return new VirtualCurrencyResult { Balances = balances };
        }

        public static GetUserProfileResult Profile(PlatformAccount a)
        {
            return new GetUserProfileResult
            {
                UserId = a.UserId,
                Profile = new UserProfile { UserId = a.UserId, NickName = a.UserName, Age = a.Age, GamePlayAgreementLevel = a.GamePlayAgreementLevel }
            };
        }

        public static GetUserRolesResult Roles(PlatformSession session)
        {
            if (session == null || !session.IsSignedIn)
                return new GetUserRolesResult { Result = false };
            return new GetUserRolesResult { Result = true, Data = new UserRolesData { Serviceable = new List<string>(session.Account.Roles) } };
        }

        public static InternetCafeResult Cafe(PlatformAccount a)
        {
            return new InternetCafeResult { IsInternetCafe = a.InternetCafeId > 0, InternetCafeId = a.InternetCafeId };
        }

        public static GamePlayAgreementResult Agreement(PlatformAccount a, string appId)
        {
            return new GamePlayAgreementResult
            {
                ErrorCodeId = a.GamePlayAgreements.Contains(appId ?? string.Empty) ? GamePlayAgreementResult.SuccessResultValue : GamePlayAgreementResult.AgreementRequiredValue
            };
        }
    }
}
