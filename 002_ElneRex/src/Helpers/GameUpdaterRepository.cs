using Fenberia.Data;
using GameUpdateService;
using GameUpdateService.Updaters.Lineage1;

namespace ElneRex.ViewModels
{
    /// <summary>
    /// Creates the updater a game work runs: the L1 updater for a game served by an L1 update
    /// server, the US4 updater for every other game.
    /// </summary>
    public static class GameUpdaterRepository
    {
        public static IGameUpdater CreateGameUpdaterInstance(Game game)
        {
            if (game.L1UpdateServerNetwork == null)
                return new US4GameUpdater(game);

            var updater = new L1GameUpdater(game, game.L1UpdateServerNetwork.Value);
            // Without an address of its own the game is updated from the L1UpdateHost setting.
            updater.UpdateHost = string.IsNullOrEmpty(game.UpdateServerAddress)
                ? System.Configuration.ConfigurationManager.AppSettings["L1UpdateHost"]
                : game.UpdateServerAddress;
            return updater;
        }
    }
}
