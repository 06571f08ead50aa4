// Stand-in for the platform's device-auth service: approval of a pending request from a registered device.
using System.Threading.Tasks;
using Fenberia.Data.Models.NPData;
using Fenberia.Data.Models.NPData.DeviceAuth;
using NP.Sdk;

namespace Core
{
    public partial class DeviceAuthService
    {
        /// <summary>
        /// Passes the current session's device factor when the approval comes from one of the account's devices for the
        /// session's pending request and was not refused on the device; null otherwise.
        /// </summary>
        public Task<SecondaryAuthApproveResult> ApproveSecondaryAuthAsync(string userId, DeviceAuthDetail detail)
        {
            var s = Current;
            if (s == null || detail?.AuthRequest == null || s.Account.UserId != userId || s.Account.DeviceApproved == false
                || !s.Account.Devices.Contains(detail.FromDeviceId) || detail.AuthRequest.RequestId != s.SecondaryAuthKey)
                return Task.FromResult<SecondaryAuthApproveResult>(null);
            StandInPlatform.PassSecondFactor(s);
            return Task.FromResult(new SecondaryAuthApproveResult { SessionId = s.Id });
        }
    }
}
