using Fenberia.Data.Models.NPData;

namespace Core
{
    /// <summary>
    /// An event for analytics, named by the caller or by the code of a platform error; it is tracked
    /// under its name.
    /// </summary>
    public class AnalyticsEvent
    {
        public AnalyticsEvent(string name)
        {
            Name = name;
        }

        public AnalyticsEvent(ErrorResult error)
            : this(error?.ErrorCode.ToString())
        {
            Error = error;
        }

        public string Name { get; }

        public ErrorResult Error { get; }

        public override string ToString()
        {
            return Name;
        }

        public static implicit operator string(AnalyticsEvent analyticsEvent)
        {
            return analyticsEvent?.Name;
        }
    }
}
