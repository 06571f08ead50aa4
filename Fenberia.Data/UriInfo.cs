using Newtonsoft.Json;

namespace Fenberia.Data
{
    /// <summary>A link the launcher opens, as the launcher data describes it.</summary>
    public class UriInfo
    {
        public string Title { get; set; }

        public string Url { get; set; }

        /// <summary>True when the link opens without an authorized token.</summary>
        public bool NoTokenIsOk { get; set; }

        /// <summary>The link itself, under the name some callers read it by.</summary>
        [JsonIgnore]
        public string Value
        {
            get => Url;
            set => Url = value;
        }

        /// <summary>The link itself, under the name the secondary-auth dashboard reads it by.</summary>
        [JsonIgnore]
        public string DeviceReStart
        {
            get => Url;
            set => Url = value;
        }
    }
}
