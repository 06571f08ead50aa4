/*
 * Error payload from the agent, mapped from its errorCode and errorMsg JSON fields; the message
 * may be null.
 */
using Newtonsoft.Json;

namespace MPlayerAgentRemoteNet
{
    public class RemoteError
    {
        [JsonProperty("errorCode")]
        public int Code { get; set; }

        [JsonProperty("errorMsg")]
        public string Message { get; set; }

        public RemoteError(int errorCode, string errorMessage = null)
        {
            Code = errorCode;
            Message = errorMessage;
        }
    }
}
