using System;
using System.Diagnostics;
using System.IO;
using AldeNo;
using Fenberia.Data;

namespace ElneRex.GameStartManagers
{
    /// <summary>
    /// The game run from this computer: the selected game's program started from its install folder.
    /// </summary>
    public class GameStartManager
    {
        public static GameStartManager Instance { get; } = new GameStartManager();

        /// <summary>
        /// Ends the selected game's processes that run from its install folder.
        /// </summary>
        public void KillLocalGameProcess()
        {
            Game game = LauncherManager.Instance.SelectedGame;
            if (string.IsNullOrEmpty(game?.ExeFileName) || string.IsNullOrEmpty(game.InstallPath))
            {
                return;
            }

            string exePath = Path.GetFullPath(Path.Combine(game.InstallPath, game.ExeFileName));
            foreach (Process process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(game.ExeFileName)))
            {
                try
                {
                    if (string.Equals(process.MainModule?.FileName, exePath, StringComparison.OrdinalIgnoreCase))
                    {
                        process.Kill();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(ex);
                }
            }
        }
    }
}
