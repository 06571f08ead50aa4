/*
 * Checks whether device authentication can be used and whether the device is registered, and
 * fetches an API token for a game session. Both checks start their service calls first, then wait
 * on them through WhenAllWithTimeoutAsync under one five-second limit, and read the outcomes
 * through Result once the wait returns.
 */
using System;
using System.Threading.Tasks;
using Core;
using Fenberia.Data;

namespace ElneRex.ViewModels
{
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// Milliseconds, because Task.Delay takes an int in milliseconds.
        /// </summary>
        private const int DeviceAuthCheckTimeout = 5000;

        private async Task WhenAllWithTimeoutAsync(int timeout, params Task[] tasks)
        {
            if (tasks == null)
            {
                throw new ArgumentNullException(nameof(tasks));
            }

            var timeoutTask = Task.Delay(timeout);
            // Timed-out tasks are not cancelled and keep running. A task that faults in time still
            // completes WhenAll without throwing here; its exception surfaces later, wrapped in
            // AggregateException, when Result is read.
            if (await Task.WhenAny(timeoutTask, Task.WhenAll(tasks)).ConfigureAwait(false) == timeoutTask)
            {
                throw new TimeoutException();
            }
        }

        private async Task<bool> CanUseDeviceAuthAsync()
        {
            var deviceAuthService = GetService<DeviceAuthService>();
            var fidoService = GetService<IFidoService>();
            var otpAuthService = GetService<IOtpAuthService>();

            // All three calls start before any await, so they run concurrently.
            var deviceAuthTask = deviceAuthService.GetDeviceAuthStatusAsync();
            var fidoTask = fidoService.IsRegisteredAsync();
            var otpTask = otpAuthService.IsRegisteredAsync();

            await WhenAllWithTimeoutAsync(DeviceAuthCheckTimeout, deviceAuthTask, fidoTask, otpTask);

            // True only when the status check succeeded and neither FIDO nor OTP is registered.
            return deviceAuthTask.Result.IsSuccess
                && !fidoTask.Result
                && !otpTask.Result;
        }

        internal virtual async Task<bool> IsDeviceRegisteredAsync()
        {
            var deviceAuthService = this.GetService<DeviceAuthService>();

            var registeredTask = deviceAuthService.IsDeviceRegisteredAsync();

            await WhenAllWithTimeoutAsync(DeviceAuthCheckTimeout, registeredTask);

            return registeredTask.Result;
        }

        internal async virtual Task<string> GetApiTokenAsync(Game currentGame, string sessionId)
        {
            var tokenResult = await
                LauncherServiceLocatorReader.Invoke().GetTokenAsync(currentGame.AppId, sessionId);

            // A null token result yields an empty string instead of null.
            return tokenResult switch
            {
                null => string.Empty,
                _ => tokenResult.Token
            };
        }
    }
}
