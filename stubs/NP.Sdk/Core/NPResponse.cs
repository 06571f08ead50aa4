// Stand-in for the platform SDK (NP.Sdk.Core): the platform's answer code (200 when the call went through) and message.
namespace NP.Sdk.Core
{
    public class NPResponse
    {
        public NPResponse(int code, string message = null)
        {
            Code = code;
            Message = message;
        }

        public int Code { get; }

        public string Message { get; }
    }
}
