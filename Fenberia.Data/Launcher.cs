using System.Collections.Generic;

namespace Fenberia.Data
{
    /// <summary>The launcher's own data: its service address and token, its web pages and the
    /// secondary-authentication and profile links it offers.</summary>
    public class Launcher
    {
        /// <summary>The launcher data in use.</summary>
        public static Launcher Instance { get; set; }

        public string Id { get; set; }

        public string Code { get; set; }

        public string Version { get; set; }

        public string Environment { get; set; }

        public string Host { get; set; }

        public int Port { get; set; }

        public string Token { get; set; }

        public string GameCode { get; set; }

        public string CurrentGameId { get; set; }

        public string LastLoginID { get; set; }

        public string DeviceName { get; set; }

        public string Notice { get; set; }

        public Theme Theme { get; set; }

        public LauncherUrlSettings Settings { get; set; } = new LauncherUrlSettings();

        public string BaseUri { get; set; }

        public string GameHomeUrl { get; set; }

        public string SupportUrl { get; set; }

        public string EventUrlBeta { get; set; }

        public string TeenTimeUri { get; set; }

        /// <summary>The address told when the launcher is closed from an error; none when empty.</summary>
        public string StopUrl { get; set; }

        /// <summary>The languages the launcher offers; all it knows unless the launcher data says otherwise.</summary>
        public IList<AppLanguages.AppLanguage> AppLanguages { get; set; } = new List<AppLanguages.AppLanguage>(Fenberia.Data.AppLanguages.AppLanguage.Languages);

        public IList<AuthInfo> AuthInfoList { get; set; } = new List<AuthInfo>();

        public SecondaryAuthentication SecondaryAuthentication { get; set; }

        public Profile ProfileUris { get; set; }

        public SecondaryAuthentication GetSecondaryAuth() => SecondaryAuthentication;

        public Profile GetProfileUris() => ProfileUris;

        public string GetStopUrl() => StopUrl;

        /// <summary>The in-game store page the main window opens in its store pop-up.</summary>
        public string IngameStoreUrl { get; set; }

        /// <summary>True while a time event runs; the store pop-up is not opened then.</summary>
        public bool TimeEvent { get; set; }

        public bool IsTimeEvent() => TimeEvent;
    }
}
