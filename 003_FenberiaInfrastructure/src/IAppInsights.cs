using System;
using System.Collections.Generic;


namespace Fenberia.Infrastructure
{
    /// <summary>
    /// The AppInsights interface.
    /// </summary>
    public interface IAppInsights
    {
        /// <summary>
        /// Track PageViews
        /// </summary>
        /// <param name="pageViewName">page view name</param>
        void TrackPageView(string pageViewName);

        /// <summary>
        /// Track PageViews
        /// </summary>
        /// <param name="pageViewName">page view name</param>
        void TrackPageView(string pageViewName, IEnumerable<KeyValuePair<string, string>> values);

        /// <summary>
        /// Track events
        /// </summary>
        /// <param name="eventName">Event Name</param>
        void TrackEvent(string eventName, IDictionary<string, string> properties = null);

        /// <summary>
        /// Track Exceptions.
        /// </summary>
        /// <param name="ex"> Exception information</param>
        void TrackException(Exception ex, IDictionary<string, string> properties = null);

        /// <summary>
        ///  Adds custom property to be captured with every event(and exception).
        /// </summary>
        /// <param name="name">Name of the custom field to capture</param>
        /// <param name="value">Value of the custom field to capture</param>
        void SetCustomProperty(string name, string value);
    }
}
