using Fenberia.Data;
using System;
using System.Collections.Generic;
using System.Windows;

namespace SelfUpdater.Settings
{
    /// <summary>
    /// The SelfUpdater's startup options, the twin of the launcher's AppArgs: "/Key:value" or
    /// "-Key=value" arguments as the launcher's US4SelfUpdateHandler.StartUpdater passes them.
    /// </summary>
    public class AppArgs
    {
        private static readonly String DEFAULT_SERVICE_REGION = "US";
        private static readonly String DEFAULT_LOCALE = "en-US";
        private static readonly ServiceNetworks DEFAULT_SERVICE_NETWORK = ServiceNetworks.UNKNOWN;

        private static readonly AppArgs s_instance = new AppArgs();

        private AppArgs()
        {
        }

        public void Parse(StartupEventArgs e)
        {
            if (e == null) return;
            ParseCommandLine(e.Args);
        }

        public void ParseCommandLine(string[] commandLine)
        {
            var args = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var arg in commandLine ?? new string[0])
            {
                var text = arg?.Trim().TrimStart('/', '-');
                if (string.IsNullOrEmpty(text)) continue;
                int separator = text.IndexOfAny(new[] { ':', '=' });
                if (separator <= 0) continue;
                args[text.Substring(0, separator)] = text.Substring(separator + 1).Trim().Trim('"');
            }

            if (args.TryGetValue("ServiceRegion", out var v1)) ServiceRegion = v1.ToUpper(); else ServiceRegion = DEFAULT_SERVICE_REGION;
            if (args.TryGetValue("Locale", out var v2)) Locale = v2; else Locale = DEFAULT_LOCALE;
            if (args.TryGetValue("UpdatePath", out var v3)) UpdatePath = v3; else UpdatePath = AppDomain.CurrentDomain.BaseDirectory;
            if (args.TryGetValue("LauncherId", out var v4)) LauncherId = v4; else LauncherId = string.Empty;
            if (args.TryGetValue("LUpdateAddress", out var v5)) LUpdateAddress = v5; else LUpdateAddress = string.Empty;

            var networkOption = DEFAULT_SERVICE_NETWORK;
            if (args.TryGetValue("ServiceNetwork", out var v6) && !Enum.TryParse(v6, true, out networkOption))
            {
                networkOption = DEFAULT_SERVICE_NETWORK;
            }
            ServiceNetwork = networkOption;
        }

        public String ServiceRegion { get; set; }
        public ServiceNetworks ServiceNetwork { get; set; }
        public String Locale { get; set; }
        /// <summary>
        /// The launcher's folder, whose files are updated.
        /// </summary>
        public String UpdatePath { get; set; }
        public String LauncherId { get; set; }
        /// <summary>
        /// The US4 info server the launcher checked its version against ("host" or "host:port").
        /// </summary>
        public String LUpdateAddress { get; set; }

        public static AppArgs Instance => s_instance;
    }
}
