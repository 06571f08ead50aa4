using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;

namespace Fenberia.Infrastructure
{
    /// <summary>
    /// WrapperClass on top of AppInsights SDK
    /// </summary>
    public class AppInsights : IAppInsights
    {
        /// <summary>
        /// App Insights client
        /// </summary>
        public static TelemetryClient Insights { get; private set; }

        /// <summary>
        /// Initialize App Insights with instrumentation key and app version
        /// </summary>
        /// <param name="instrumentationKey">instrumentation key</param>
        /// <param name="appVersion">app version</param>
        /// <param name="userAgent">userAgent</param>
        public static void Init(string instrumentationKey, string appVersion, string userAgent = null)
        {
            // Init replaces any earlier client and its custom properties and authenticated id;
            // calling it twice starts a fresh session.
            TelemetryClient client = new TelemetryClient();
            client.InstrumentationKey = instrumentationKey;

            var osString = Environment.OSVersion.ToString();
            var archType = Environment.Is64BitOperatingSystem ? "x64" : "x86";
            // Worked value: a 64-bit OS gives the OS version string followed by " x64".
            var osAndArch = osString + " " + archType;

            // One random id serves as both the user id and the session id, so each Init call looks
            // like a new anonymous user with a single session, and nothing ties runs together.
            string guid = Guid.NewGuid().ToString();

            client.Context.User.Id = guid;
            client.Context.Component.Version = appVersion;
            client.Context.User.UserAgent = userAgent;
            client.Context.Session.Id = guid;
            client.Context.Device.OperatingSystem = osAndArch;
            // The static client is published only after its context is fully set, so no tracking
            // call sees a client without version, user or OS details.
            Insights = client;
        }

        /// <summary>
        /// Track PageViews
        /// </summary>
        /// <param name="pageViewName">page view name</param>
        public static void TrackPageView(string pageViewName)
        {
            // Every tracking method returns quietly before Init or after Flush, so callers need no
            // null checks.
            if (Insights == null)
            {
                return;
            }

            Insights.TrackPageView(pageViewName);
        }

        /// <summary>
        /// Track PageViews
        /// </summary>
        /// <param name="pageViewName">Page view name</param>
        /// <param name="values">key value pairs</param>
        public static void TrackPageView(string pageViewName, IEnumerable<KeyValuePair<string, string>> values)
        {
            if (Insights == null)
            {
                return;
            }

            var page = new PageViewTelemetry { Name = pageViewName };

            // A null sequence throws here; a repeated key also throws because Properties.Add
            // rejects duplicates.
            foreach (KeyValuePair<string, string> keyValuePair in values)
            {
                page.Properties.Add(keyValuePair);
            }

            Insights.TrackPageView(page);
        }

        /// <summary>
        /// Track events
        /// </summary>
        /// <param name="eventName">Event Name</param>
        public static void TrackEvent(string eventName, IDictionary<string, string> properties = null)
        {
            if (Insights == null)
            {
                return;
            }

            Insights.TrackEvent(eventName, properties);
        }

        /// <summary>
        /// Track Exceptions.
        /// </summary>
        /// <param name="ex"> Exception information</param>
        /// <param name="properties">Extra properties that needs to be tracked along with Exception.</param>
        public static void TrackException(Exception ex, IDictionary<string, string> properties = null)
        {
            if (Insights == null)
            {
                return;
            }

            Insights.TrackException(ex, properties);
        }

        /// <summary>
        ///  Adds custom property to be captured with every event(and exception).
        /// </summary>
        /// <param name="name">Name of the custom field to capture</param>
        /// <param name="value">Value of the custom field to capture</param>
        public static void SetCustomProperty(string name, string value)
        {
            if (Insights == null)
            {
                return;
            }

            // An empty name or null value is ignored rather than stored, since the shared context
            // must not hold such entries.
            if (string.IsNullOrEmpty(name) || value == null)
            {
                return;
            }

            // This adds a new name or overwrites an existing one, so the last value set wins for
            // all later telemetry.
            if (!Insights.Context.Properties.ContainsKey(name))
            {
                Insights.Context.Properties.Add(name, value);
            }
            else
            {
                Insights.Context.Properties[name] = value;
            }
        }

        /// <summary>
        /// Set AuthenticatedUserId
        /// </summary>
        /// <param name="id"> Will be the authenticatedUserId</param>
        public static void SetAuthenticatedId(string id)
        {
            if (Insights == null)
            {
                return;
            }

            // Null is accepted and clears the signed-in id from later telemetry.
            Insights.Context.User.AuthenticatedUserId = id;
        }

        /// <summary>
        /// Flush the pending data.
        /// </summary>
        public static void Flush()
        {
            if (Insights == null)
            {
                return;
            }

            Insights.Flush();

            // Clearing the client here makes every later tracking call a silent no-op, so Flush is
            // terminal until Init runs again; flushing first ensures the queued items go out with
            // this client before it is dropped.
            Insights = null;
            // The SDK's Flush is not shown to block until delivery, so the one-second pause gives
            // the send a chance to finish before the process exits; removing it can lose the last
            // batch.
            Thread.Sleep(1000);
        }

        /// <summary>
        /// Track PageViews
        /// </summary>
        /// <param name="pageViewName">page view name</param>
        void IAppInsights.TrackPageView(string pageViewName, IEnumerable<KeyValuePair<string, string>> values)
        {
            // The instance members only forward to the static ones, so every instance shares the
            // single static client.
            TrackPageView(pageViewName, values);
        }

        /// <summary>
        /// Track events
        /// </summary>
        /// <param name="eventName">Event Name</param>
        void IAppInsights.TrackEvent(string eventName, IDictionary<string, string> properties)
        {
            TrackEvent(eventName, properties);
        }

        /// <summary>
        /// Track Exceptions.
        /// </summary>
        /// <param name="ex"> Exception information</param>
        void IAppInsights.TrackException(Exception ex, IDictionary<string, string> properties)
        {
            TrackException(ex, properties);
        }

        /// <summary>
        ///  Adds custom property to be captured with every event(and exception).
        /// </summary>
        /// <param name="name">Name of the custom field to capture</param>
        /// <param name="value">Value of the custom field to capture</param>
        void IAppInsights.SetCustomProperty(string name, string value)
        {
            SetCustomProperty(name, value);
        }

        /// <summary>
        /// Track PageViews
        /// </summary>
        /// <param name="pageViewName">page view name</param>
        void IAppInsights.TrackPageView(string pageViewName)
        {
            TrackPageView(pageViewName);
        }
    }
}
