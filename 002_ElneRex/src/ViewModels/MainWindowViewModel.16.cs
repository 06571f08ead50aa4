using Fenberia.Data;

namespace ElneRex.ViewModels
{
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        private async void OnPlayRequested()
        {
            GameGroup gameGroup= GetGameGroup();
            // With no group selected, Game.None is launched instead of skipping the launch.
            var game = (gameGroup != null) ? SelectMyGame(gameGroup) : Game.None;
            PlayGameAsync(game);
        }
    }
}
