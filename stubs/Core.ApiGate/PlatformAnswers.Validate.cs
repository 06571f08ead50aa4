// Stand-in for the platform's gateway: turns a stand-in platform sign-in into the launcher's ValidateResult.
using System;
using Fenberia.Data;
using Fenberia.Data.Enums;
using Fenberia.Data.Models.NPData;
using NP.Sdk;
using NP.Sdk.Core;

namespace Core
{
    internal static partial class PlatformAnswers
    {
        /// <summary>
        /// Passed (also when only the IP auth code is missing, which is asked for as the second step) or failed with the
        /// platform's code. An account's second factor is not named here: it is asked for later through the token's key.
        /// An unknown account carries the name it was asked for as the e-mail to sign up with.
        /// </summary>
        public static ValidateResult Validate(NCPlatformErrorCodes code, PlatformSession session, string loginName = null)
        {
            bool passed = code == NCPlatformErrorCodes.None || code == NCPlatformErrorCodes.IpAuthCodeRequired;
            var secondStep = SecondaryAuthType.None;
            if (code == NCPlatformErrorCodes.IpAuthCodeRequired)
                secondStep = SecondaryAuthType.IpAuthCode;
            return new ValidateResult
            {
                Status = passed ? ValidateResultStatus.Ok : ValidateResultStatus.Failed,
                SecondaryAuthType = secondStep,
                Error = new NPResponse(code == NCPlatformErrorCodes.None ? OkCode : (int)code, code.ToString()),
                ErrorResult = passed ? null : new ErrorResult((NPErrorCode)code, code.ToString()) { Detail = code == NCPlatformErrorCodes.AccountNotFound ? new ErrorResultDetail { Email = loginName } : null },
                LoginResult = Login(session, code)
            };
        }
    }
}
