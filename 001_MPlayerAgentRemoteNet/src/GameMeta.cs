/*
 * JSON shape of one running game: its app id and process id.
 */
using Newtonsoft.Json;

namespace MPlayerAgentRemoteNet
{
    public class GameMeta
    {
        [JsonProperty("appId")]
        public string AppId { get; set; }

        [JsonProperty("processId")]
        public int ProcessId { get; set; }
    }
}
