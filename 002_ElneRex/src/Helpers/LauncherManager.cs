using System.Threading.Tasks;
using Fenberia.Data;

namespace ElneRex
{
    /// <summary>
    /// The launcher's state the self update reads and sets: the game selected in the main window
    /// (LauncherService's selected group) and whether a self update is still required.
    /// </summary>
    public class LauncherManager
    {
        public static LauncherManager Instance { get; } = new LauncherManager();

        public Game SelectedGame
        {
            get { return LauncherService.Instance.SelectedGameGroup?.SelectedGame; }
        }

        public bool IsSelfUpdateRequired { get; private set; }

        public void SetSelfUpdateRequired(bool required)
        {
            IsSelfUpdateRequired = required;
        }

        public Task<Launcher> GetLauncher()
        {
            return LauncherService.Instance.GetLauncherAsync();
        }
    }
}
