using System.Collections.Generic;

namespace ElneRex.Models
{
    /// <summary>Which games are served from a shared drive; those always go through the update check.</summary>
    public class GameManager
    {
        private static readonly GameManager instance = new GameManager();

        public static GameManager GetInstance()
        {
            return instance;
        }

        /// <summary>Codes of the games served from a shared (Google) drive.</summary>
        public ISet<int> GoogleDriveGameCodes { get; } = new HashSet<int>();

        public bool IsSupportedGoogleDriveGame(int gameCode)
        {
            return GoogleDriveGameCodes.Contains(gameCode);
        }
    }
}
