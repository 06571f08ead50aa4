using System;
using System.Threading.Tasks;
using Fenberia.Data;
using GameUpdateService;
using GameUpdateService.Updaters;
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

        /// <summary>
        /// Fills a US4 game (version, repository, full download …) from the US4 info server at
        /// "host[:port]", as the launcher's self update asks it; a server that cannot be reached
        /// leaves the game as it was.
        /// </summary>
        public static async Task FillUS4GameAsync(Game game, string updateServer)
        {
            try
            {
                await US4SelfUpdateHandler.FillGameAsync(game, updateServer).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                AldeNo.Logger.Instance.Error(ex);
            }
        }
    }
}
