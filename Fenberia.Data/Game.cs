using System.Collections.Generic;
using Fenberia.Data.AppLanguages;

namespace Fenberia.Data
{
    /// <summary>
    /// A game the launcher installs and updates: its update metadata plus where and in which
    /// language it is installed.
    /// </summary>
    public partial class Game : GameInfo
    {
        public string InstallPath { get; set; }

        public AppLanguage SelectedLanguage { get; set; }

        public ServiceRegion ServiceRegion { get; set; }

        /// <summary>
        /// Other "key\value" registry paths under which an existing install may be registered.
        /// </summary>
        public IList<string> AlternativeRegistrySubKeys { get; set; }
    }
}
