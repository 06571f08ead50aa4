using System.Configuration;

namespace ElneRex.Models
{
    /// <summary>
    /// The flight server (the game data and update server of the main game) and the formats of the
    /// secure site links per language. The server comes from the "FlightServer" app setting; no
    /// address is built in.
    /// </summary>
    public static class ServerInfo
    {
        public static string FlightServer { get; set; } = ConfigurationManager.AppSettings["FlightServer"] ?? string.Empty;

        /// <summary>Format of the link path for Traditional Chinese; {0} is the game's data path.</summary>
        public static string TCH_SSL_DOMAIN { get; set; } = "{0}";

        /// <summary>Format of the link path for Japanese; {0} is the game's data path.</summary>
        public static string JPN_SSL_DOMAIN { get; set; } = "{0}";
    }
}
