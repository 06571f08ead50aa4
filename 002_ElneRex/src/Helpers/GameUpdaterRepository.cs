using System;
using System.Threading;
using System.Threading.Tasks;
using Fenberia.Data;
using Fenberia.Data.Models.Update;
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

        /// <summary>
        /// Fills a US4 game (version, repository, full download …) from the US4 info server at
        /// "host[:port]", as the launcher's self update asks it; a server that cannot be reached
        /// leaves the game as it was.
        /// </summary>
        public static async Task FillUS4GameAsync(Game game, string updateServer)
        {
            var server = (updateServer ?? string.Empty).Split(':');
            var client = new US4Updater();
            if (server.Length > 1 && int.TryParse(server[1], out var port))
                client.Port = port;
            client.Initialize(game, server[0]);
            try
            {
                await client.GetGameAsync(game.GameId, new CancellationTokenSource(TimeSpan.FromSeconds(20)).Token, UpdateInfoType.NormalInfoType).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                AldeNo.Logger.Instance.Error(ex);
            }
            finally
            {
                client.Release();
                // The client's request queue is shared by all its instances: let this one's
                // request loop end before the next game's requests are queued.
                await Task.Delay(300).ConfigureAwait(false);
            }
        }
    }
}
