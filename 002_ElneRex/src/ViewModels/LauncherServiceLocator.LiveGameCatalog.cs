/*
 * Loads and caches the live game catalog and fetches game info for the launcher's operating
 * system. GetProdGames fills the gameCatalog field once from GetLiveGames, and GetProdGame reuses
 * that field plus selectedGame so repeated lookups skip API calls. InitializeGameInfo chains the
 * setup stream into the publishing string and then into the game info request, logging each
 * failure and continuing with Stream.Null, an empty string or a null GameInfo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Fenberia.Data;
using GalaSoft.MvvmLight;
using System.Linq;

namespace ElneRex.ViewModels
{
    public partial class LauncherServiceLocator : ViewModelBase, ILauncherServiceProvider
    {
        #region Methods

        /// <summary>
        /// Loads only when LauncherClient is null and returns LauncherClient whether or not a load
        /// ran.
        /// </summary>
        private async Task<Launcher> InitializeLauncher()
        {
            if (LauncherClient == null)
            {
                Launcher result = await LoadLauncherAsync();
            }

            return LauncherClient;
        }

        private async Task<Launcher> InitializeGameInfo()
        {
            Stream myStream = Stream.Null;
            try{
                myStream =  GetCustomSetupJSON();
            }
            catch(Exception){
                logEx("parsing JSON" + myStream);
            }

            string liveProductsStr = string.Empty;

            try{
                liveProductsStr = GetCustomPublishingJSON(myStream);
            }
            catch(Exception){
                logEx("parsing JSON" + liveProductsStr);
            }


            GameInfo gameInfo = null;

            try
            {
                gameInfo = await MyAppAPI.Games.GetGameInfo(liveProductsStr, this.Os, string.Empty);
            }
            catch (Exception)
            {
                logEx("parsing JSON" + gameInfo);
            }

            
            GameInfo = gameInfo;
            // The format yields fourteen digits, from year down to second, taken from local time.
            launcherVersion = DateTime.Now.ToString("yyyyMMddHHmmss");

            return LauncherClient;
        }

        

        private async Task<IEnumerable<Game>> GetProdGames()
        {
            // Once set, even an empty catalog is reused, so the API is called only the first time.
            if (gameCatalog != null)
            {
                return gameCatalog;
            }
            var games = await GetLiveGames();

            gameCatalog = games;

            return gameCatalog;
        }

        public async Task<IEnumerable<Game>> GetLiveGames()
        {
            IEnumerable<Game> games = await MyAppAPI.Games.GetLiveGames(GetCustomPublishingJSON(GetCustomSetupJSON()), this.Os);
            // A null reply becomes an empty sequence, so callers can enumerate without a null
            // check.
            if (games == null)
            {
                return Enumerable.Empty<Game>();
            }

            return games;
        }

        private async Task<Game> GetProdGame(string gameCode)
        {
            // If the code matches the last successful lookup, the cached game is returned without
            // scanning the catalog.
            if (selectedGame != null && selectedGame.GameCode == gameCode)
            {
                return selectedGame;
            }

            if (gameCatalog == null)
            {
                await GetProdGames();
            }

            // Codes are compared with string ==, which is exact and case-sensitive. If no game
            // matches, null is returned and selectedGame keeps its previous value.
            var game = gameCatalog.FirstOrDefault(c => c.GameCode == gameCode);
            if (game == null)
            {
                return null;
            }

            selectedGame = game;
            return selectedGame;
        }

        #endregion


    }
}
