// Stand-in for the game-info service's record of the launcher's game state: the game service running now and
// whether a game start is under way.
namespace GameInfoService
{
    public class GmfLauncherInfo
    {
        public static GmfLauncherInfo Instance { get; } = new GmfLauncherInfo();

        public string RunningGameService { get; set; }

        public bool IsDuringGameStart { get; set; }

        public bool IsRunningGameService(string gameService)
        {
            return !string.IsNullOrEmpty(gameService) && gameService == RunningGameService;
        }
    }
}
