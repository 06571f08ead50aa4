/*
 * Pairs a page-view name with a freshly generated GUID activity id that is fixed at construction.
 * The factory rejects null or empty names before it builds one.
 */
using System;

namespace ElneRex.Helpers
{
    public class AppInsightsTrackPage
    {
        private readonly string _pageViewName;
        private readonly string _activityId;

        public AppInsightsTrackPage(string pageViewName)
        {
            _pageViewName = pageViewName;
            // Each instance gets its own id, so two pages with the same name still differ.
            _activityId = CreateActivityId();
        }

        public string PageViewName
        {
            get { return _pageViewName; }
        }

        public string ActivityId
        {
            get { return _activityId; }
        }

        private string CreateActivityId()
        {
            var g = Guid.NewGuid();
            // The "D" format gives 32 hex digits in hyphenated groups, without braces.
            return g.ToString("D");
        }
    }

    public class AppInsightsTrackPageFactory
    {
        public static AppInsightsTrackPage Create(string pageViewName)
        {
            if (string.IsNullOrEmpty(pageViewName))
            {
                throw new ArgumentNullException(nameof(pageViewName));
            }

            return new AppInsightsTrackPage(pageViewName);
        }
    }
}
