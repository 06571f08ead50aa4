using Newtonsoft.Json;

namespace ElneRex.Properties
{
    public sealed partial class Settings
    {
        private global::Fenberia.Data.Launcher launcher;

        /// <summary>
        /// The launcher's own description (hosts, addresses, secondary authentication), shipped
        /// as JSON in the config.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("{}")]
        public string LauncherJson
        {
            get { return ((string)(this["LauncherJson"])); }
        }

        /// <summary>
        /// Read from LauncherJson once, then the same instance is handed out.
        /// </summary>
        public global::Fenberia.Data.Launcher Launcher
        {
            get { return launcher ?? (launcher = JsonConvert.DeserializeObject<global::Fenberia.Data.Launcher>(LauncherJson)); }
        }
    }
}
