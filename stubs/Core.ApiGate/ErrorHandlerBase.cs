// Stand-in for the platform's gateway error handling: the gate hands each failed call to its error handler.
using System.Threading.Tasks;
using Fenberia.Data.Models.NPData;

namespace Core
{
    public enum ErrorViewLevel
    {
        None,
        Log,
        Alert
    }

    /// <summary>A failed gateway call: which call, the platform's error and how visible it should be.</summary>
    public class ErrorResultContext
    {
        public ErrorResultContext(string api, ErrorResult error, ErrorViewLevel errorViewLevel)
        {
            Api = api;
            Error = error;
            ErrorViewLevel = errorViewLevel;
        }

        public string Api { get; }

        public ErrorResult Error { get; }

        public ErrorViewLevel ErrorViewLevel { get; }

        public override string ToString()
        {
            return $"{Api}: {(int)(Error?.ErrorCode ?? NPErrorCode.None)} {Error?.ErrorContent}";
        }
    }

    public abstract class ErrorHandlerBase
    {
        public abstract Task Handle(ErrorResultContext context);
    }
}
