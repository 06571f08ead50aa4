// Stand-in for the platform's device-auth service: answers from the stand-in platform's account of the current
// session (its registered devices, limit, registration code and the answer on the device) and this machine's id.
using System;
using System.Threading.Tasks;
using Fenberia.Data.Models.NPData;
using Fenberia.Data.Models.NPData.DeviceAuth;
using NP.Sdk;

namespace Core
{
    public abstract partial class DeviceAuthService
    {
        public string FromDeviceId => StandInPlatform.DeviceId;

        private static PlatformSession Current
        {
            get
            {
                var s = StandInPlatform.CurrentSession;
                return s == null || s.Ended ? null : s;
            }
        }

        public Task<bool> IsOnline()
        {
            return Task.FromResult(StandInPlatform.DeviceAuthOnline);
        }

        /// <summary>
        /// Success (with the pending request) when the current session waits for its device factor and this machine is
        /// one of the account's devices; the response tells what was answered on the device.
        /// </summary>
        public Task<DeviceAuthStateResult> GetCurrentAuthenticationStateAsync()
        {
            var result = new DeviceAuthStateResult();
            var s = Current;
            if (s == null)
                return Task.FromResult(result);
            var a = s.Account;
            result.Response = new DeviceAuthResponse
            {
                IsApprove = a.DeviceApproved == true,
                ResultStatus = (int)(a.DeviceApproved == null ? SecondaryAuthResultStatus.Pending : a.DeviceApproved.Value ? SecondaryAuthResultStatus.Success : SecondaryAuthResultStatus.Rejected)
            };
            if (s.NeedsSecondFactor && a.Devices.Contains(FromDeviceId))
            {
                result.Success = true;
                result.Data = new DeviceAuthRequest { RequestId = s.SecondaryAuthKey, UserId = a.UserId };
            }
            return Task.FromResult(result);
        }

        /// <summary>Device-auth state of the current account; IsSuccess is false when the service is offline or nobody is signed in.</summary>
        public Task<DeviceAuthStatus> GetStatusAsync()
        {
            var a = Current?.Account;
            if (a == null || !StandInPlatform.DeviceAuthOnline)
                return Task.FromResult(new DeviceAuthStatus());
            return Task.FromResult(new DeviceAuthStatus
            {
                IsSuccess = true,
                IsRegisteredDevice = a.Devices.Contains(FromDeviceId),
                RegisteredDeviceCount = a.Devices.Count,
                RegisterationCountLimit = a.DeviceLimit
            });
        }

        public Task<DeviceAuthStatus> GetDeviceAuthStatusAsync()
        {
            return GetStatusAsync();
        }

        /// <summary>True when this machine is a registered device of the current session's account.</summary>
        public Task<bool> IsDeviceRegisteredAsync()
        {
            var a = Current?.Account;
            return Task.FromResult(a != null && a.Devices.Contains(FromDeviceId));
        }

        /// <summary>True when the service is online and this machine is a registered device of the current account.</summary>
        public async Task<bool> AuthenticateAsync()
        {
            return StandInPlatform.DeviceAuthOnline && await IsDeviceRegisteredAsync();
        }

        /// <summary>
        /// Registers this machine for the current account when the code is the one the platform gave, the e-mail is the
        /// account's and the limit is not reached; else the answer carries the code of the refusal.
        /// </summary>
        public Task<DeviceRegisterResult> RegisterAsync(string registerCode, string email)
        {
            var result = new DeviceRegisterResult();
            var a = Current?.Account;
            result.ErrorCode = a == null ? "NoSession"
                : string.IsNullOrEmpty(registerCode) || registerCode != a.DeviceRegisterCode ? "InvalidRegisterCode"
                : !string.Equals(email, a.Email, StringComparison.OrdinalIgnoreCase) ? "EmailMismatch"
                : a.Devices.Contains(FromDeviceId) ? "AlreadyRegistered"
                : a.Devices.Count >= a.DeviceLimit ? "RegistrationLimitExceeded" : null;
            if (result.ErrorCode != null)
                return Task.FromResult(result);
            a.Devices.Add(FromDeviceId);
            a.DeviceRegisterCode = null;
            result.Success = true;
            result.Data.Uuid = Guid.NewGuid().ToString();
            return Task.FromResult(result);
        }
    }

    /// <summary>The device-auth service the launcher registers.</summary>
    public class DefaultDeviceAuthService : DeviceAuthService
    {
    }
}
