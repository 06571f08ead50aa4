using System.Collections.Generic;
using System.Linq;
using Fenberia.Data.AppLanguages;

namespace Fenberia.Data
{
    /// <summary>How a game's service is granted to the account (e.g. a trial).</summary>
    public enum ServiceKind
    {
        None,
        Trial,
    }

    /// <summary>The grant of a game's service: what kind of service the account gets.</summary>
    public class GrantServiceType
    {
        public ServiceKind ServiceType { get; set; }
    }

    /// <summary>The game as the launcher's service calls see it: its group, service, languages and install state.</summary>
    public partial class Game
    {
        /// <summary>The id of the game group the platform keeps roles for.</summary>
        public string AppGroupId { get; set; }

        /// <summary>The name of the service the game's sign-in gate serves.</summary>
        public string ServiceName { get; set; }

        /// <summary>0 for a game patched per language; any other type is updated through the updater repository.</summary>
        public int GameType { get; set; }

        public GrantServiceType GrantServiceType { get; set; }

        public IList<AppLanguage> AppLanguages { get; set; } = new List<AppLanguage>();

        public AppLanguage DefaultAppLanguage { get; set; }

        /// <summary>True when the game offers more than one language.</summary>
        public bool IsMultiLanguage => AppLanguages != null && AppLanguages.Count > 1;

        /// <summary>True when the game's updater finds the game installed.</summary>
        public bool IsInstalled => Updater?.CheckInstalled() == true;

        /// <summary>The site the game is served from; the global site unless another is set.</summary>
        public TargetSite TargetSite { get; set; } = TargetSite.GBL;

        /// <summary>Short text of the game's updater status, as the game list shows it.</summary>
        public string StatusText { get; set; }
    }
}
