// Stand-in for the gateway client's error hook: the gate holds one handler (ErrorHandler) that is given each error
// as an ErrorResultContext (the platform error and how it is to be shown), and the analytics event made of an error.
using System.Threading.Tasks;
using Fenberia.Data.Models.NPData;

namespace Core
{
    public abstract class ErrorHandlerBase
    {
        public abstract Task Handle(ErrorResultContext context);
    }

    public class ErrorResultContext
    {
        public ErrorResultContext(ErrorResult error, int errorViewLevel)
        {
            Error = error;
            ErrorViewLevel = errorViewLevel;
        }

        public ErrorResult Error { get; }

        /// <summary>How the error is to be shown; 0 shows nothing.</summary>
        public int ErrorViewLevel { get; }

        /// <summary>Code and text of the error, e.g. "InvalidSession: session expired".</summary>
        public override string ToString()
        {
            return Error == null ? string.Empty : Error.ErrorCode + ": " + Error.ErrorContent;
        }
    }

    /// <summary>An event for analytics, named by the caller or by the code of a platform error.</summary>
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

    public partial class ApiGate
    {
        public ErrorHandlerBase ErrorHandler { get; set; }
    }
}
