using System;
using System.IO;
using System.Linq;

namespace GameUpdateService.Models
{
    /// <summary>
    /// Recognises a downloaded installer and prepares how to run it silently.
    /// </summary>
    public static class GameInstallHelper
    {
        private const string IssFileName = "setup.iss";

        /// <summary>
        /// .msi is MSI; an .exe with an InstallShield answer file (setup.iss) beside it runs
        /// silently, any other .exe takes the game's installer arguments. None when missing or
        /// of another type.
        /// </summary>
        public static InstallerType DetectInstallerType(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                return InstallerType.None;

            switch (Path.GetExtension(filePath).ToLowerInvariant())
            {
                case ".msi":
                    return InstallerType.MSI;
                case ".exe":
                    return File.Exists(Path.Combine(Path.GetDirectoryName(filePath) ?? string.Empty, IssFileName))
                        ? InstallerType.InstallShieldSilent
                        : InstallerType.InstallShieldNormalOrNSIS;
                default:
                    return InstallerType.None;
            }
        }

        /// <summary>
        /// Fills %INSTALLPATH%, %LCID% and %GAMEID% in the game's installer arguments.
        /// </summary>
        public static string EvaluateInstallerArgs(string installArgs, string installingPath, int lcid, string gameId)
        {
            return (installArgs ?? string.Empty)
                .Replace("%INSTALLPATH%", installingPath ?? string.Empty, StringComparison.OrdinalIgnoreCase)
                .Replace("%LCID%", lcid.ToString(), StringComparison.OrdinalIgnoreCase)
                .Replace("%GAMEID%", gameId ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Writes the install folder as szDir into the answer file beside the installer; throws
        /// when there is none.
        /// </summary>
        public static void EvaluateInstallPathForIss(string installerFilePath, string installingPath)
        {
            var issPath = Path.Combine(Path.GetDirectoryName(installerFilePath) ?? string.Empty, IssFileName);
            var lines = File.ReadAllLines(issPath)
                .Select(line => line.StartsWith("szDir=", StringComparison.OrdinalIgnoreCase) ? $"szDir={installingPath}" : line)
                .ToArray();
            File.WriteAllLines(issPath, lines);
        }
    }
}
