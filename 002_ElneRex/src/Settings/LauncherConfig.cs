using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using Core;
using ElneRex.Settings;

namespace ElneRex
{
    /// <summary>The platform connector the session client talks to (settings) and the signed-in session.</summary>
    public static class Config
    {
        public static string ConnectorHost => ConfigurationManager.AppSettings["ConnectorHost"];

        public static ushort ConnectorPort => Convert.ToUInt16(ConfigurationManager.AppSettings["ConnectorPort"]);

        public static int UserAccountType => Convert.ToInt32(ConfigurationManager.AppSettings["UserAccountType"]);

        /// <summary>Empty before a sign-in: the session client then takes the session it holds.</summary>
        public static string SessionId => LoginResultHolder.LastLoginResult?.SessionId ?? string.Empty;

        /// <summary>The publisher the launcher is set up for; with region and game it picks a game's agreement.</summary>
        public static string Publisher => ConfigurationManager.AppSettings["Publisher"];
    }

    /// <summary>What the launcher process is: where it runs from, its version and its instance.</summary>
    public static class LauncherInfo
    {
        public static string RootPath => AppDomain.CurrentDomain.BaseDirectory;

        public static string Version => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        /// <summary>Non-zero when the launcher runs on a site (the RunOnSiteCode setting).</summary>
        public static int RunOnSiteCode => Convert.ToInt32(ConfigurationManager.AppSettings["RunOnSiteCode"]);

        /// <summary>One id per launcher process.</summary>
        public static readonly string InstanceId = Guid.NewGuid().ToString();
    }

    /// <summary>The launcher's saved settings as the service calls read them.</summary>
    public class LauncherSetting
    {
        public static LauncherSetting Instance { get; } = new LauncherSetting();

        public string Version => LauncherInfo.Version;

        public GameSettingList GameSettings { get; } = new GameSettingList();

        public string AccountId => LoginResultHolder.LastLoginResult?.UserId;

        public bool IsTestMode => ServiceRegionProvider.IsTestMode;

        /// <summary>The help page the settings window opens (the HelpPageUrl setting); none when unset.</summary>
        public string HelpPageUrl => ConfigurationManager.AppSettings["HelpPageUrl"];

        public class GameSettingList
        {
            /// <summary>The saved settings of the game; null when none are saved.</summary>
            public GameSetting GetOrDefault(string gameId)
            {
                return AppSettings.GameSettings.FirstOrDefault(s => s.GameId == gameId);
            }
        }
    }

    /// <summary>The folder a user's launcher settings are kept in, per environment.</summary>
    public static class NCFileUserPath
    {
        /// <summary>Creates the folder when it is missing and returns it.</summary>
        public static string SetRootPath(string environment)
        {
            string path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), Assembly.GetExecutingAssembly().GetName().Name, environment ?? string.Empty);
            Directory.CreateDirectory(path);
            return path;
        }
    }

    /// <summary>Messenger tokens the launcher's parts talk over.</summary>
    public static class BaseNotifyMessages
    {
        /// <summary>Carries the restart flag to whoever shuts the launcher down.</summary>
        public static readonly object Ready = new object();
    }

    /// <summary>How the launcher was built to run.</summary>
    public static class Checkout
    {
        /// <summary>The IsDevelopmentMode setting.</summary>
        public static bool IsDevelopmentMode => bool.TryParse(ConfigurationManager.AppSettings["IsDevelopmentMode"], out bool on) && on;
    }
}
