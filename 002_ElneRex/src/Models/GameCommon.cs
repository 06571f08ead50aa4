using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace ElneRex.Models
{
    /// <summary>
    /// The main game's data for one language: its code, install folder, program file and versions.
    /// </summary>
    public class GameCommon
    {
        public int GameCode { get; set; }

        public string GameName { get; set; }

        /// <summary>The language the data is for, in three letters (JPN, KOR, TCH …).</summary>
        public string Language { get; set; }

        /// <summary>The game's path on the secure site.</summary>
        public string DataPath { get; set; }

        public string GameInstallFullPath { get; set; }

        public string ExeFileName { get; set; }

        public string LauncherVersion { get; set; }

        public double MinGameVersion { get; set; }

        /// <summary>True when the game may be installed afresh into an empty folder.</summary>
        public bool CanCleanInstall { get; set; }

        public bool IsValidGameExePath()
        {
            return !string.IsNullOrEmpty(GameInstallFullPath) && !string.IsNullOrEmpty(ExeFileName)
                && File.Exists(Path.Combine(GameInstallFullPath, ExeFileName));
        }

        /// <summary>The game still meets the given minimum version.</summary>
        public bool IsValidMinVersion(double minVersion)
        {
            return MinGameVersion >= minVersion;
        }

        /// <summary>
        /// Checks the install folder: an existing folder is kept; a missing one is created when a
        /// clean install is allowed, else the path is cleared.
        /// </summary>
        public Task<GameCommon> CheckGameDirectory(string server, CultureInfo cultureInfo)
        {
            if (!string.IsNullOrEmpty(GameInstallFullPath) && !Directory.Exists(GameInstallFullPath))
            {
                if (CanCleanInstall)
                {
                    Directory.CreateDirectory(GameInstallFullPath);
                }
                else
                {
                    GameInstallFullPath = string.Empty;
                }
            }

            return Task.FromResult(this);
        }
    }
}
