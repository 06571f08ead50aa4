/*
 * Runs device-based secondary authentication and reports whether it completed. The constructor
 * reads the web token service URL once from the launcher's auth info, and each popup shown later
 * receives it. When the service is online, the current authentication state is wrapped in a device
 * auth detail and sent for approval. Any non-null approval result ends the attempt with true.
 * Otherwise the state's response decides which popup appears and whether a dashboard-open message
 * is sent, the outcome is tracked, and the method returns false.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Core;
using Fenberia.Data;
using JetBrains.Annotations;
using Fenberia.Data.Enums;
using Fenberia.Data.Models.NPData;
using DeviceAuth = Fenberia.Data.Models.NPData.DeviceAuth;
using Fenberia.Infrastructure;
using GalaSoft.MvvmLight.Messaging;
using ElneRex.Messaging;
using ElneRex.Helpers;

namespace ElneRex.Services
{
    public class DeviceAuthenticator : AuthenticatorBase<DeviceAuthService>
    {
        private readonly IAppInsights _appInsights;
        private readonly Launcher _launcher;
        private readonly IMessenger _messenger;
        private readonly string _webTokenServiceUrl;

        public DeviceAuthenticator(
            [NotNull] DeviceAuthService deviceAuthService,
            [NotNull] IAppInsights appInsights,
			[NotNull] Launcher launcher,
			[NotNull] IMessenger messenger) : base(deviceAuthService)
        {
            _appInsights = appInsights ?? throw new ArgumentNullException(nameof(appInsights));
            _launcher = launcher ?? throw new ArgumentNullException(nameof(launcher));
            _messenger = messenger ?? throw new ArgumentNullException(nameof(messenger));

            // Both enum types are cast to int, so the entry matches by numeric value alone. The
            // first matching entry is used.
            var authInfo = _launcher.AuthInfoList.FirstOrDefault(d => (int) d.Type == (int) MaintenanceCheckType.Mode);
            var uriInfo = authInfo?.UriInfoList.FirstOrDefault();
            // Null propagation leaves the URL null when no entry matches or the entry has no URI
            // info.
            _webTokenServiceUrl = uriInfo?.Url;
        }

        public override SecondaryAuthType AuthType => SecondaryAuthType.DeviceSecondaryAuth;

        public override async Task<bool> AuthenticateAsync(SecondaryAuthContext context)
        {
            if (await NPService.IsOnline())
            {
                var rAuthService = await NPService.GetCurrentAuthenticationStateAsync();
                if (rAuthService.Success)
                {
                    var authDetail = new DeviceAuth.DeviceAuthDetail
                    {
                        AuthType = SecondaryAuthType.DeviceSecondaryAuth,
                        FromDeviceId = NPService.FromDeviceId,
                        AuthRequest = rAuthService.Data
                    };

                    // The detail carries the state data just fetched, so it must be built after
                    // the state call succeeds.
                    var approveResult = await NPService.ApproveSecondaryAuthAsync(context.UserId, authDetail);
                    if (approveResult != null)
                    {
                        return true;
                    }
                }

                // This is reached when the state query failed or when approval returned null.
                var response2 = rAuthService.Response;

                // The dashboard flow needs both the approve flag and a Success status; for
                // example, IsApprove true with any other status shows the not-approved popup.
                if (response2.IsApprove && (SecondaryAuthResultStatus) response2.ResultStatus == SecondaryAuthResultStatus.Success)
                {
                    if (context.IsPasswordSave)
                    {
                        await PopupHelper.ShowAsync(
                            LocalizationManager.Strings.DeviceAuthTitle,
                            LocalizationManager.Strings.DeviceAuthPasswordSaveMessage,
                            LocalizationManager.Strings.Confirm,
                            _webTokenServiceUrl);
                    }
                    else
                    {
                        await PopupHelper.ShowAsync(
                            LocalizationManager.Strings.DeviceAuthTitle,
                            LocalizationManager.Strings.DeviceAuthMessage,
                            LocalizationManager.Strings.Confirm,
                            _webTokenServiceUrl);

                        // The message is sent only after the popup is awaited, and only when the
                        // password is not saved.
                        _messenger.Send(new OpenSecondaryDashboardMessage());
                    }
                }
                else
                {
                    await PopupHelper.ShowAsync(LocalizationManager.Strings.DeviceAuthNotApprovedMessage);
                }

                // The event name is the raw result status, recorded for both approved and
                // not-approved outcomes.
                _appInsights.TrackEvent(response2.ResultStatus.ToString(), null);

                return false;
            }

            // An offline service skips every popup and tracking call.
            return false;
        }
    }
}
