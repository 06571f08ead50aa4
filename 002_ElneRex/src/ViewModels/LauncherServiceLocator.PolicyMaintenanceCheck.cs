/*
 * Asks the policy maintenance service whether maintenance applies to the current app version and
 * user, but only when the runtime platform is "PCP". Any other platform gets a no-maintenance
 * result without a service call. A null service reply is logged and sent to analytics only while
 * the class's isInitialized flag is false, and the reply is returned either way.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Fenberia.Infrastructure;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using ElneRex.Services;
using ElneRex.Views;
using AldeNo;
using RestSharp;
using Fenberia.Data.Enums;
using Fenberia.Data.Models;
using Fenberia.Data.Models.NPData;
using Newtonsoft.Json;
using NPAccountSvc;
using RestSharp.Deserializers;
using RestSharp.Serializers;

namespace ElneRex.ViewModels
{
    public partial class LauncherServiceLocator : ViewModelBase, ILauncherServiceProvider
    {
        private async Task<NPPolicyMaintenanceResult> CheckPolicyMaintenanceUpdate()
        {
            // String.Equals with two strings compares ordinally and case-sensitively, so a value
            // such as "pcp" also takes this early return.
            if (!String.Equals(ClientIntegration.RuntimePlatform, "PCP"))
            {
                var result = new NPPolicyMaintenanceResult();
                // Callers on other platforms always get a non-null result carrying
                // NPPolicyNoMaintenance.
                result.SetStatus(PolicyMaintenanceStatus.NPPolicyNoMaintenance);
                return result;
            }

            // The decimal form of the current version is sent to the service and is also reported
            // as server_version if no reply comes back.
            var DecimalVersion = NPAccountManager.HotlineUpdater.GetDecimalVersion(ApplicationInfo.CurrentAppVersion);
            var UserID = ClientIntegration.UserInfo.UserId;
            // The reply may be null and is passed back to the caller unchanged.
            var result2 = await PolicyMaintenanceService.CheckPolicyMaintenanceUpdate(Globals.Instance.AppVersion, DecimalVersion, UserID);
            if (!isInitialized && result2 is null)
            {
                // Setting the flag before reporting means later null replies return silently
                // unless the flag is cleared.
                isInitialized = true;
                var msg = Strings.Policy_Servcer_unavailable_body;
                AldeNo.Logger gaffineLogger = Common.GaffineLogger;
                string event_tag = "LauncherErrorMsg";
                // Title and body come first, followed by the key-value pairs api_url and
                // server_version, which match the dictionary sent to analytics below.
                var args = new string[6]
                {
                Strings.Policy_Servcer_unavailable_title,
                msg,
                "api_url",
                NPAccountManager.Constants.NPSERVICE_POLICY_MAINTENANCE_APIURL,
                "server_version",
                DecimalVersion.ToString()
                };
                NLogListener.Log((object)gaffineLogger[event_tag, args]);
                Dictionary<string, string> dictionary = new Dictionary<string, string>
                {
                    { "api_url", NPAccountManager.Constants.NPSERVICE_POLICY_MAINTENANCE_APIURL },
                    { "server_version", DecimalVersion.ToString() }
                };
                Dictionary<string, string> secondaryParams = dictionary;
                // The analytics event is named by the localized body text and carries the same two
                // parameters.
                AnalyticManager.TrackEvent(msg, secondaryParams);
            }
            return result2;
        }
    }
}
