/*
 * Reads launcher startup options from the command line into one object shared by the whole
 * process. Parse takes the WPF startup arguments and passes their Args to ParseCommandLine.
 * ParseCommandLine turns the array into a key/value lookup and sets every property, using the
 * matching default constant when a key is absent. Bad numeric or network values fall back to their
 * defaults, and a text notice is sent through the MVVM Light default messenger. AdminMode and
 * ServiceNetwork must be assigned before SelfUpdate, because the SelfUpdate decision reads both.
 * Each call overwrites every property, so parsing again replaces earlier values instead of merging
 * them.
 */
using Fenberia.Data;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Globalization;
using System.Windows;

namespace ElneRex
{
    public class AppArgs
    {
        #region define default value

        #region define string type default value

        private static readonly String DEFAULT_GAMEID = string.Empty;
        private static readonly String DEFAULT_LAUNCHERID = string.Empty;
        private static readonly String DEFAULT_AUTH_PROVIDER = string.Empty;
        private static readonly String DEFAULT_LUPDATE_ADDR = string.Empty;
        private static readonly String DEFAULT_LOG_ADDR = string.Empty;
        private static readonly String DEFAULT_PROVIDER = string.Empty;
        private static readonly String DEFAULT_EXAUTHNTOKEN = string.Empty;
        private static readonly String DEFAULT_STEAMAPPID = string.Empty;
        private static readonly String DEFAULT_VOICELANG = string.Empty;
        private static readonly String DEFAULT_GAMEREGION = string.Empty;
        /// <summary>
        /// Stored uppercase to match supplied ServiceRegion values, which are upper-cased during
        /// parsing.
        /// </summary>
        private static readonly String DEFAULT_SERVICE_REGION = "US";
        private static readonly String DEFAULT_LANGUAGE = "en-US";
        private static readonly String DEFAULT_SESSKEY = string.Empty;
        private static readonly String DEFAULT_MACADDR = string.Empty;
        #endregion

        #region define bool type default value
        /// <summary>
        /// Used only when the AdminMode key is absent. A key given with an empty value also yields
        /// true through ConvertYesNoToBool.
        /// </summary>
        private static readonly bool DEFAULT_ADMINMODE = true;
        private static readonly bool DEFAULT_SELF_UPDATE = true;
        private static readonly bool DEFAULT_SKIP_SELF_UPDATE_ON_STARTUP = false;
        private static readonly bool DEFAULT_ENABLE_LOG = false;
        private static readonly bool DEFAULT_AUTO_EXIT_AFTER_UPDATE = true;
        private static readonly bool DEFAULT_ENABLE_DUMP = false;
        private static readonly bool DEFAULT_VERBOSE = true;
        private static readonly bool DEFAULT_CSS = false;
        private static readonly bool DEFAULT_ALLOWPROXY = false;
        private static readonly bool DEFAULT_ALLOWMULTILAUNCHER = false;
        #endregion

        #region define numeric type default value
        /// <summary>
        /// Covers both a missing ServiceNetwork key and a value that is not a member name after
        /// alias mapping.
        /// </summary>
        private static readonly ServiceNetworks DEFAULT_SERVICE_NETWORK = ServiceNetworks.UNKNOWN;

        /// <summary>
        /// -1 stands for both an absent key and a value that is not an integer, so readers cannot
        /// tell the two cases apart.
        /// </summary>
        private static readonly int DEFAULT_GLOBAL_VERSION = -1;
        private static readonly int DEFAULT_CHANNEL_GROUP_INDEX = -1;
        private static readonly bool DEFAULT_REPORT_CRASH_INFO = true;
        #endregion

        #endregion

        #region define static instance of AppArgs

        /// <summary>
        /// Created at type initialization. With the private constructor, Instance is the only
        /// AppArgs there is. Its properties hold null, false or 0 until Parse or ParseCommandLine
        /// runs.
        /// </summary>
        private static readonly AppArgs s_instance = new AppArgs();

        #endregion

        private AppArgs()
        {
        }

        public void Parse(StartupEventArgs e)
        {
            // A null argument returns without touching any property, so values from an earlier
            // parse stay in place.
            if (e == null) return;
            ParseCommandLine(e.Args);
        }

        public void ParseCommandLine(string[] commandLine)
        {
            var args = commandLine.ParseToDictionary();

            if (args.TryGetValue("GameId", out var v1)) GameId = v1; else GameId = DEFAULT_GAMEID;
            if (args.TryGetValue("LauncherId", out var v2)) LauncherId = v2; else LauncherId = DEFAULT_LAUNCHERID;
            if (args.TryGetValue("AuthProviderCode", out var v3)) AuthProviderCode = v3; else AuthProviderCode = DEFAULT_AUTH_PROVIDER;
            if (args.TryGetValue("LUpdateAddress", out var v4)) LUpdateAddress = v4; else LUpdateAddress = DEFAULT_LUPDATE_ADDR;
            if (args.TryGetValue("LogServerAddress", out var v5)) LogServerAddress = v5; else LogServerAddress = DEFAULT_LOG_ADDR;
            if (args.TryGetValue("Provider", out var v6)) Provider = v6; else Provider =  DEFAULT_PROVIDER;
            if (args.TryGetValue("ExAuthnToken", out var v7)) ExAuthnToken = v7; else ExAuthnToken =  DEFAULT_EXAUTHNTOKEN;
            if (args.TryGetValue("SteamAppId", out var v8)) SteamAppId = v8; else SteamAppId = DEFAULT_STEAMAPPID;
            if (args.TryGetValue("VoiceLanguage", out var v9)) VoiceLanguage = v9; else VoiceLanguage = DEFAULT_VOICELANG;
            if (args.TryGetValue("GameRegion", out var v10)) GameRegion = v10; else GameRegion = DEFAULT_GAMEREGION;
            // Only supplied values are upper-cased, so "us" becomes "US" and equals the default's
            // form.
            if (args.TryGetValue("ServiceRegion", out var v11)) ServiceRegion = v11.ToUpper(); else ServiceRegion = DEFAULT_SERVICE_REGION;
            if (args.TryGetValue("TextLanguage", out var v12)) Language = v12; else Language = DEFAULT_LANGUAGE;
            if (args.TryGetValue("SessKey", out var v13)) SessKey = v13; else SessKey = DEFAULT_SESSKEY;

            // Flag values are read by ConvertYesNoToBool, so "no" gives false, but so does "true".
            // Only "yes" in any case, or an empty value, gives true.
            if (args.TryGetValue("AdminMode", out var v14)) AdminMode = ConvertYesNoToBool(v14); else AdminMode = DEFAULT_ADMINMODE;
            if (args.TryGetValue("Css", out var v34)) Css = ConvertYesNoToBool(v34); else Css = DEFAULT_CSS;

            var networkOption = DEFAULT_SERVICE_NETWORK;
            if (args.TryGetValue("ServiceNetwork", out var v18)) 
            { 
                // Aliases are mapped first, then matched case-insensitively. For example
                // "nxqatest" becomes "NXQA_TEST" and parses. On failure TryParse leaves its out
                // value at the enum's zero value, so the default is restored below.
                if(!Enum.TryParse(TrimServiceNetworkOption(v18), true, out networkOption))
                {
                    networkOption = DEFAULT_SERVICE_NETWORK;
                    Messenger.Default.Send($"Invalid value ({v18}) is passed to the ServiceNetwork option.");
                }  
            }
            ServiceNetwork = networkOption;

            if (args.TryGetValue("SelfUpdate", out var v15))
            {
                // On the NXQA network without admin mode, the supplied SelfUpdate value is
                // ignored. For example, ServiceNetwork=nxqa, AdminMode=no and SelfUpdate=no still
                // give SelfUpdate true. NXQA_TEST is not covered by this check.
                if (ServiceNetwork == ServiceNetworks.NXQA && !AdminMode)
                {
                    SelfUpdate = DEFAULT_SELF_UPDATE;
                }
                else
                {
                    SelfUpdate = ConvertYesNoToBool(v15);
                }
            }
            else
            {
                SelfUpdate = DEFAULT_SELF_UPDATE;
            }

            if (args.TryGetValue("SkipSelfUpdateOnStartup", out var v16)) SkipSelfUpdateOnStartup = ConvertYesNoToBool(v16); else SkipSelfUpdateOnStartup = DEFAULT_SKIP_SELF_UPDATE_ON_STARTUP;
            if (args.TryGetValue("EnableLog", out var v17)) EnableLog = ConvertYesNoToBool(v17); else EnableLog = DEFAULT_ENABLE_LOG;
            if (args.TryGetValue("ExitAfterUpdate", out var v32)) AutoExitAfterUpdate = ConvertYesNoToBool(v32); else AutoExitAfterUpdate = DEFAULT_AUTO_EXIT_AFTER_UPDATE;

            var globalVersion = DEFAULT_GLOBAL_VERSION;
            if (args.TryGetValue("GlobalVersion", out var v26)) 
            { 
                // int.TryParse writes 0 to its out value on failure, so without the reassignment
                // below a bad value such as "abc" would leave 0 instead of -1.
                if(!int.TryParse(v26, out globalVersion))
                {
                    globalVersion = DEFAULT_GLOBAL_VERSION;
                    Messenger.Default.Send($"Invalid value ({v26}) is passed to the GlobalVersion option.");
                } 
            }
            GlobalVersion = globalVersion;

            var channelGroupIndex = DEFAULT_CHANNEL_GROUP_INDEX;
            if (args.TryGetValue("ChannelGroupIndex", out var v27)) 
            { 
                // Same fallback as GlobalVersion: a failed parse would otherwise leave 0, which
                // could look like a real index.
                if(!int.TryParse(v27, out channelGroupIndex))
                {
                    channelGroupIndex = DEFAULT_CHANNEL_GROUP_INDEX;
                    Messenger.Default.Send($"Invalid value ({v27}) is passed to the ChannelGroupIndex option.");
                } 
            }
            ChannelGroupIndex = channelGroupIndex;
            if (args.TryGetValue("EnableDump", out var v29)) EnableDump = ConvertYesNoToBool(v29); else EnableDump = DEFAULT_ENABLE_DUMP;
            if (args.TryGetValue("ReportCrashInfo", out var v30)) ReportCrashInfo = ConvertYesNoToBool(v30); else ReportCrashInfo = DEFAULT_REPORT_CRASH_INFO;
            if (args.TryGetValue("MacAddr", out var v31)) MacAddr = v31; else MacAddr = DEFAULT_MACADDR;
            if (args.TryGetValue("Verbose", out var v33)) Verbose = ConvertYesNoToBool(v33); else Verbose = DEFAULT_VERBOSE;
            // The option names here come from nameof, so renaming either property also renames the
            // command-line key it accepts.
            if (args.TryGetValue(nameof(AllowProxy), out var v35)) AllowProxy = ConvertYesNoToBool(v35); else AllowProxy = DEFAULT_ALLOWPROXY;
            if (args.TryGetValue(nameof(AllowMultiLauncher), out var v36)) AllowMultiLauncher = ConvertYesNoToBool(v36); else AllowMultiLauncher = DEFAULT_ALLOWMULTILAUNCHER;
        }

        /// <summary>
        /// Maps the two mixed-case spellings to the enum member names and returns any other value
        /// unchanged for Enum.TryParse to judge.
        /// </summary>
        private string TrimServiceNetworkOption(string arg)
        { 
            // An empty result makes Enum.TryParse fail, so an empty ServiceNetwork value gives
            // UNKNOWN and sends the invalid-value notice.
            if (String.IsNullOrEmpty(arg)) return string.Empty;
            else if(CultureEquals(arg, "NXQa"))
            {
                return nameof(ServiceNetworks.NXQA);
            }
            else if(CultureEquals(arg, "NXQaTest"))
            {
                return nameof(ServiceNetworks.NXQA_TEST);
            }
            else return arg;
        }

        /// <summary>
        /// Whitespace or empty input counts as yes, so a bare flag turns an option on. Other text
        /// is lower-cased with the current culture and compared to "yes". For example "YES" gives
        /// true and "1" gives false.
        /// </summary>
        public static bool ConvertYesNoToBool(string yesNo) => 
            string.IsNullOrWhiteSpace(yesNo) ? true : yesNo.ToLower() == "yes" ? true : false;

        public String GameId { get; set; }
        public String LauncherId { get; set; }
        public String AuthProviderCode { get; set; }
        public String LUpdateAddress { get; set; }
        public String LogServerAddress { get; set; }
        public String Provider { get; set; }
        public String ExAuthnToken { get; set; }
        public String SteamAppId { get; set; }
        public String VoiceLanguage { get; set; }
        public String GameRegion { get; set; }
        public String ServiceRegion { get; set; }
        public String Language { get; set; }
        public String SessKey { get; set; }
        public bool AdminMode { get; set; } 	
        public bool SelfUpdate { get; set; }
        public bool SkipSelfUpdateOnStartup { get; set; }
        public bool EnableLog { get; set; }
        public bool AutoExitAfterUpdate { get; set; }
        public ServiceNetworks ServiceNetwork { get; set; }
        public int GlobalVersion { get; set; }	
        public int ChannelGroupIndex { get; set; }
        public bool EnableDump { get; set; } 		
        public bool ReportCrashInfo { get; set; }
        public String MacAddr { get; set; }
        public bool Verbose { get; set; }
        public bool Css { get; set; }
        public bool AllowProxy { get; set; }
        public bool AllowMultiLauncher { get; set; }

        public static AppArgs Instance => s_instance;

        /// <summary>
        /// Uses the invariant culture, ignoring case, so "nxqa" and "NXQA" both equal "NXQa"
        /// whatever the machine's culture is.
        /// </summary>
        internal static bool CultureEquals(string first, string second)
        {
            return string.Compare(first, second, CultureInfo.InvariantCulture, CompareOptions.IgnoreCase) == 0;
        }
    }
}
