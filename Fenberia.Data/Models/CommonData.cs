using System.Collections.Generic;
using Newtonsoft.Json;

namespace Fenberia.Data.Models
{
    /// <summary>
    /// A general data record the launcher passes around: list entries (key/value, code/name),
    /// messenger payloads (command and parameter, launch requests, tokens) and error data for the
    /// error window. Named values can also be added to it as entries.
    /// </summary>
    public class CommonData : Dictionary<string, object>
    {
        public string Id { get; set; }

        public string Idx { get; set; }

        public string Key { get; set; }

        public string Value { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Title { get; set; }

        public string Message { get; set; }

        public string State { get; set; }

        public string Tag { get; set; }

        public string Sn { get; set; }

        public string ImageUrl { get; set; }

        public bool IsSelected { get; set; }

        public bool IsOriginalOnly { get; set; }

        /// <summary>True for the entry last launched (preselected in lists).</summary>
        public bool isLastLaunch { get; set; }

        public string Command { get; set; }

        public string Parameter { get; set; }

        public string LaunchId { get; set; }

        public string Tab { get; set; }

        public string Category { get; set; }

        public string ServerList { get; set; }

        public TargetSite TargetSite { get; set; }

        /// <summary>The code of the message (an error code, a token).</summary>
        public string CommonCode { get; set; }

        public string CommonData1 { get; set; }

        public string CommonData2 { get; set; }

        public bool CommonData3 { get; set; }

        /// <summary>The window that owns the window this data is shown in.</summary>
        [JsonIgnore]
        public object Owner { get; set; }

        private static string applicationId;
        private static string supportToken;

        /// <summary>The application id and support token the launcher signed in with.</summary>
        public static void SetSession(string appId, string token)
        {
            applicationId = appId;
            supportToken = token;
        }

        public static string GetApplicationId() => applicationId;

        public static string GetSupportToken() => supportToken;

        /// <summary>The launcher address of the server this entry names (sign-in window).</summary>
        public string NCSLauncherUrl { get; set; }
    }
}
