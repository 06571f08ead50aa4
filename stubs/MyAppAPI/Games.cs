// Stand-in for the game catalogue service: the live games are the games listed in the catalogue text the caller hands
// over (a JSON array of games, as the launcher ships it); nothing else is served. The platform asked for picks
// nothing here: the shipped catalogue is for the one platform the launcher runs on.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fenberia.Data;
using Newtonsoft.Json;

namespace MyAppAPI
{
    public static class Games
    {
        /// <summary>An empty or blank catalogue gives no games.</summary>
        public static Task<IEnumerable<Game>> GetLiveGames(string catalog, string os)
        {
            IEnumerable<Game> games = string.IsNullOrWhiteSpace(catalog)
                ? Enumerable.Empty<Game>()
                : JsonConvert.DeserializeObject<List<Game>>(catalog) ?? new List<Game>();
            return Task.FromResult(games);
        }

        /// <summary>The listed game with the id asked for; an empty id asks for the first one. Null when none matches.</summary>
        public static async Task<GameInfo> GetGameInfo(string catalog, string os, string gameId)
        {
            IEnumerable<Game> games = await GetLiveGames(catalog, os);
            return string.IsNullOrEmpty(gameId) ? games.FirstOrDefault() : games.FirstOrDefault(g => g.GameId == gameId);
        }
    }
}
