/*
 * Wraps one shared Application Insights TelemetryClient in static methods, so the rest of the
 * program can send page views, events and exceptions without holding a client itself. Init must
 * run first. Until it does, and again after Flush clears the client, every tracking and property
 * call returns without doing anything. Init tags the client with a fresh random id for this run,
 * the app version as the session id, and a role name built from the loaded username and the
 * release branch.
 */
using System;
using System.Collections.Generic;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;

namespace Fenberia.Helpers
{
    public class AppInsights
    {
        public AppInsights()
        {
        }

        public static TelemetryClient Insights { get; private set; }

        public static void Init(string instrumentationKey, string appVersion, string userAgent = null)
        {
            var telemetryClient = new TelemetryClient();
            telemetryClient.InstrumentationKey = instrumentationKey;
            var machineId = UserInformation.Load().Username;
            var releaseBranch = AppInfo.IsReleaseBranch ? "Stable" : "PreRelease";
            string processName = $"{machineId} Launcher-{releaseBranch}";
            // A new GUID is made on each Init and used as both the user id and the device id, so
            // telemetry from separate runs carries different ids.
            string instanceId = Guid.NewGuid().ToString();
            telemetryClient.Context.User.Id = instanceId;
            telemetryClient.Context.Session.Id = appVersion;
            telemetryClient.Context.User.UserAgent = userAgent;
            telemetryClient.Context.Device.Id = instanceId;
            telemetryClient.Context.Cloud.RoleName = processName;
            Insights = telemetryClient;
        }

        public static void TrackPageView(string pageViewName)
        {
            if (Insights == null)
            {
                return;
            }

            Insights.TrackPageView(pageViewName);
        }

        public static void TrackPageView(string pageViewName, IEnumerable<KeyValuePair<string, string>> values)
        {
            if (Insights == null)
            {
                return;
            }

            var pageView = new PageViewTelemetry();
            pageView.Name = pageViewName;
            // Each pair is copied into the page view's own properties; passing null for values
            // throws here.
            foreach (var entry in values)
            {
                pageView.Properties.Add(entry);
            }

            Insights.TrackPageView(pageView);
        }

        public static void TrackEvent(string eventName)
        {
            if (Insights == null)
            {
                return;
            }

            Insights.TrackEvent(eventName, null, null);
        }

        public static void TrackException(System.Exception ex, IDictionary<string, string> properties = null)
        {
            if (Insights == null)
            {
                return;
            }

            Insights.TrackException(ex, properties, null);
        }

        public static void SetCustomProperty(string name, string value)
        {
            if (Insights == null)
            {
                return;
            }

            // A blank name or a null value is silently ignored rather than stored.
            if (string.IsNullOrWhiteSpace(name) || value == null)
            {
                return;
            }

            // Setting an existing name overwrites its value, so a repeated call replaces the
            // property instead of adding a second one. Global properties go out with every later
            // telemetry item.
            if (Insights.Context.GlobalProperties.ContainsKey(name))
            {
                Insights.Context.GlobalProperties[name] = value;
                return;
            }

            Insights.Context.GlobalProperties.Add(name, value);
        }

        public static void SetAuthenticatedId(string id)
        {
            if (Insights == null)
            {
                return;
            }

            Insights.Context.User.AuthenticatedUserId = id;
        }

        public static void Flush()
        {
            if (Insights == null)
            {
                return;
            }
            
            Insights.Flush();
            // Clearing the client turns all later calls into no-ops until Init runs again.
            Insights = null;
            // Holds the caller for 1.5 seconds after the flush before returning.
            System.Threading.Thread.Sleep(1500);
        }
    }
}
