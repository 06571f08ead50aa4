using Fenberia.Data.Enums;
using Newtonsoft.Json;

namespace Fenberia.Data.Models
{
    /// <summary>A region a game is published in, as the sign-in window offers it.</summary>
    public class PublishContinentData
    {
        public PublishContinent Continent { get; set; }

        public string CountryName { get; set; }

        public string LanguageID { get; set; }

        /// <summary>The continent, under the name some callers read it by.</summary>
        [JsonIgnore]
        public PublishContinent Id
        {
            get => Continent;
            set => Continent = value;
        }

        /// <summary>The continent, under the name some callers read it by.</summary>
        [JsonIgnore]
        public PublishContinent PublishContinent
        {
            get => Continent;
            set => Continent = value;
        }
    }
}
