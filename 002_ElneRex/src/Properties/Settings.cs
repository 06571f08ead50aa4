namespace ElneRex.Properties
{
    /// <summary>
    /// The launcher's settings, read from its shipped config (application scope) and from the
    /// user's config (user scope, written by Save).
    /// </summary>
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastSignedInAccount
        {
            get { return ((string)(this["LastSignedInAccount"])); }
            set { this["LastSignedInAccount"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int UserFullScreen
        {
            get { return ((int)(this["UserFullScreen"])); }
            set { this["UserFullScreen"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int SoundOn
        {
            get { return ((int)(this["SoundOn"])); }
            set { this["SoundOn"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int TextLargeMode
        {
            get { return ((int)(this["TextLargeMode"])); }
            set { this["TextLargeMode"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastGameName
        {
            get { return ((string)(this["LastGameName"])); }
            set { this["LastGameName"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DisposeGameId
        {
            get { return ((string)(this["DisposeGameId"])); }
            set { this["DisposeGameId"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LoggedInId
        {
            get { return ((string)(this["LoggedInId"])); }
            set { this["LoggedInId"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("NCS")]
        public string Region
        {
            get { return ((string)(this["Region"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("QuavaVel")]
        public string Name
        {
            get { return ((string)(this["Name"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("QuavaVel")]
        public string MainWindowTitle
        {
            get { return ((string)(this["MainWindowTitle"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1.0.0.0")]
        public string DefaultVesion
        {
            get { return ((string)(this["DefaultVesion"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1.0.0")]
        public string DefaultVesionForUserAgent
        {
            get { return ((string)(this["DefaultVesionForUserAgent"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("user.config")]
        public string UserSettingsConfig
        {
            get { return ((string)(this["UserSettingsConfig"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("appSettings")]
        public string AppSettingsElement
        {
            get { return ((string)(this["AppSettingsElement"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"SOFTWARE\Microsoft\VisualStudio\14.0\VC\Runtimes\x86")]
        public string Redist2015RegistryPath
        {
            get { return ((string)(this["Redist2015RegistryPath"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Installed")]
        public string Redist2015RegistryKey
        {
            get { return ((string)(this["Redist2015RegistryKey"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int Redist2015InstalledValue
        {
            get { return ((int)(this["Redist2015InstalledValue"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1/")]
        public string Redist2015GuideUriLineage
        {
            get { return ((string)(this["Redist2015GuideUriLineage"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1/")]
        public string Redist2015GuideUriBns
        {
            get { return ((string)(this["Redist2015GuideUriBns"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1/")]
        public string Redist2015GuideUriAion
        {
            get { return ((string)(this["Redist2015GuideUriAion"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1/")]
        public string LauncherDownloadUrlBns
        {
            get { return ((string)(this["LauncherDownloadUrlBns"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1/")]
        public string LauncherDownloadUrlAion
        {
            get { return ((string)(this["LauncherDownloadUrlAion"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1/")]
        public string LauncherDownloadUrlLineage
        {
            get { return ((string)(this["LauncherDownloadUrlLineage"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1/")]
        public string LauncherDownloadUrlLineage2
        {
            get { return ((string)(this["LauncherDownloadUrlLineage2"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1/")]
        public string KB2468871Url
        {
            get { return ((string)(this["KB2468871Url"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public int DefaultConnectionLimit
        {
            get { return ((int)(this["DefaultConnectionLimit"])); }
        }

        /// <summary>The build runs for the maker's own staff (in-house).</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsInHouse
        {
            get { return ((bool)(this["IsInHouse"])); }
        }
    }
}
