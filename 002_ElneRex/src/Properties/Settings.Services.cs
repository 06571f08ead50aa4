namespace ElneRex.Properties
{
    /// <summary>
    /// The sign-in gate, kept in the user's config as XML.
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
    }
}
