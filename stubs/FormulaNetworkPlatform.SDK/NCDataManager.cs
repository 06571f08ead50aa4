// Stand-in for the SDK's shared broadcast data and helpers: the API client, the stream sources (game windows) and
// providers (with their privacy options) the launcher was given, the user, settings, logging and error text. The shared
// data starts from its data file FormulaNetworkPlatform.SDK.data.json beside it (tests may set their own).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;

namespace FormulaNetworkPlatform.SDK
{
    public class NCStreamerSource
    {
        public string Title { get; set; }
    }

    public class NCStreamerProvider
    {
        public string Title { get; set; }

        /// <summary>Privacy option name to the value the provider takes.</summary>
        public Dictionary<string, string> Privacys { get; set; } = new Dictionary<string, string>();
    }

    public class BradelioParameters
    {
        public string m_streamer;
        public string m_serviceProvider;
        public string m_privacy;
        public string m_postUrl;
        public string m_id;
        public string m_channelId;
        public string m_accessToken;
        public string m_description;
        public bool m_startInLinux;
        public string m_userId;
        public string m_userPage;

        /// <summary>Names the broadcast without its access token.</summary>
        public override string ToString() => $"{m_serviceProvider}/{m_channelId}/{m_id} ({m_streamer})";
    }

    public class NCDataManager
    {
        private static readonly NCDataManager Shared = new NCDataManager();

        public static NCDataManager SharedInstance() => Shared;

        public NCDataManager()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "FormulaNetworkPlatform.SDK.data.json");
            if (File.Exists(path)) JsonConvert.PopulateObject(File.ReadAllText(path), this);
        }

        /// <summary>Provider to access token, given from the data file to the API client.</summary>
        [JsonProperty]
        private Dictionary<string, string> AccessTokens
        {
            set { foreach (var t in value) BRADELIOApiClient.AddAccessToken(t.Key, t.Value); }
        }

        public ApiClient BRADELIOApiClient { get; set; } = new ApiClient();

        public List<NCStreamerSource> NCStreamerSources { get; } = new List<NCStreamerSource>();

        public List<NCStreamerProvider> NCStreamerProviders { get; } = new List<NCStreamerProvider>();

        public string UserId { get; set; }
    }

    public class NCConfig
    {
        private static readonly NCConfig Shared = new NCConfig();

        public static NCConfig SharedInstance() => Shared;

        public bool checkBRADELIOIsLinux() => OperatingSystem.IsLinux();
    }

    public static class NCConstants
    {
        /// <summary>Milliseconds between pings of a live broadcast.</summary>
        public static double C_BRADELIO_PING_INTERVAL = 30000;
    }

    public static class NCLogging
    {
        public static void Log(object message) => Trace.WriteLine(message);
    }

    public static class NCUtils
    {
        public static string NCNPErrorString(ApiResult result) => result == null ? string.Empty : result.ToString();
    }
}

namespace IO.Swagger.Lang
{
    public class Lang
    {
        public string Error { get; set; } = "Error";
    }

    public class LangModel
    {
        public static LangModel Instance { get; } = new LangModel();

        public Lang Lang { get; set; } = new Lang();
    }
}
