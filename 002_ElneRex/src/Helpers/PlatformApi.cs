using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core;
using ElneRex.Settings;
using Fenberia.Data.Enums;
using Fenberia.Data.Models.NPData;

namespace ElneRex.Helpers
{
    /// <summary>
    /// The platform's role lookup for the session a support token names.
    /// </summary>
    public static class PlatformApi
    {
        /// <summary>Null when the platform does not answer (no such session, lookup failed).</summary>
        public static Task<UserRoleResult> GetUserRoleAsync(string supportToken, string appId, string appGroupId)
        {
            return Task.Run(() =>
            {
                using (var client = new AuthClient(Config.ConnectorHost, Config.ConnectorPort.ToString(), supportToken, Config.UserAccountType, 0))
                {
                    return UserRoleResult.From(client.GetUserRoles(appId, appGroupId));
                }
            });
        }
    }

    /// <summary>
    /// The platform's NP role service; the stand-in platform keeps one role list per account, so it
    /// answers as PlatformApi does.
    /// </summary>
    public static class PlatformApinp
    {
        public static Task<UserRoleResult> GetUserRoleAsync(string supportToken, string appId, string appGroupId)
        {
            return PlatformApi.GetUserRoleAsync(supportToken, appId, appGroupId);
        }
    }

    /// <summary>The account's serviceable roles that name a known role.</summary>
    public class UserRoleResult
    {
        public IEnumerable<MyRoles> Roles { get; private set; }

        public static UserRoleResult From(GetUserRolesResult result)
        {
            if (result == null || !result.Result)
            {
                return null;
            }
            var roles = (result.Data?.Serviceable ?? new List<string>())
                .Select(name => Enum.TryParse(name, true, out MyRoles role) ? (MyRoles?)role : null)
                .Where(role => role.HasValue).Select(role => role.Value).ToList();
            return new UserRoleResult { Roles = roles };
        }
    }

    /// <summary>
    /// Click events of the launcher's telemetry.
    /// </summary>
    public static class TelemetryHelper
    {
        public static void TrackClickEvent(string eventName, ErrorResult error)
        {
            Fenberia.Infrastructure.AppInsights.TrackEvent(eventName, new Dictionary<string, string> { ["ErrorContent"] = error?.ErrorContent ?? string.Empty });
        }
    }

    public static class TelemetryMessages
    {
        public const string Com_NetFault = "Com_NetFault";
    }

    /// <summary>
    /// The boards where testers answer a test's survey: the FanboxUrl setting followed by the board id.
    /// </summary>
    public static class FanboxHelper
    {
        /// <summary>The board's address, which the launcher's own view opens.</summary>
        public static string GetFanboxParameter(string fanboxId)
        {
            return (System.Configuration.ConfigurationManager.AppSettings["FanboxUrl"] ?? string.Empty) + Uri.EscapeDataString(fanboxId);
        }

        /// <summary>Opens an outside board signed on for the session, in the system browser.</summary>
        public static Task MoveToFanboxAsync(string fanboxId)
        {
            return JscKeeperEventLogic.JscKeeperLoadUrl(GetFanboxParameter(fanboxId));
        }
    }
}
