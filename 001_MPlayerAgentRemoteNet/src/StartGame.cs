/*
 * Start-game payload, a code and an app id, used both for requests received and for replies sent.
 */
using Newtonsoft.Json;

namespace MPlayerAgentRemoteNet
{
    public class StartGame
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("appId")]
        public string AppId { get; set; }
    }
}
