using Fenberia.Data;

namespace ElneRex.ViewModels
{
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        private async void OnPlayRequested()
        {
            GameGroup gameGroup= SelectedGameGroup;
            // With no group selected, no game is passed on instead of skipping the launch; the
            // start then reports it as not installed.
            var game = (gameGroup != null) ? gameGroup.SelectedGame : null;
            OnStartGame(game);
        }
    }
}
