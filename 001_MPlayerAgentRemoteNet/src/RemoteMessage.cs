/*
 * Envelope for every socket message: a numeric id plus a data payload, serialized with Json.NET.
 * After parsing, data stays an untyped Json.NET token that the caller converts by id.
 */
using Newtonsoft.Json;

namespace MPlayerAgentRemoteNet
{
    public class RemoteMessage
    {
        [JsonProperty("id")]
        public MessageIds Id { get; set; }

        [JsonProperty("data")]
        public object Data { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static RemoteMessage Parse(string json)
        {
            return JsonConvert.DeserializeObject<RemoteMessage>(json);
        }
    }
}
