namespace ElneRex.Properties
{
    /// <summary>
    /// Settings whose values are whole objects; they are kept in the user's config as XML.
    /// </summary>
    public sealed partial class Settings
    {
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsSerializeAs(global::System.Configuration.SettingsSerializeAs.Xml)]
        public global::Core.ApiGate ApiGate
        {
            get { return ((global::Core.ApiGate)(this["ApiGate"])); }
            set { this["ApiGate"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsSerializeAs(global::System.Configuration.SettingsSerializeAs.Xml)]
        public global::Fenberia.Data.Launcher Launcher
        {
            get { return ((global::Fenberia.Data.Launcher)(this["Launcher"])); }
            set { this["Launcher"] = value; }
        }
    }
}
