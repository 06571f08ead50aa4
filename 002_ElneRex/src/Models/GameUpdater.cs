using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace ElneRex.Models
{
    /// <summary>
    /// Brings the main game up to the version the flight server announces. The server keeps, per
    /// game code, "version.txt" (the game version, then the launcher version, one a line) and the
    /// package "&lt;version&gt;.zip" whose files go into the install folder; files under "launcher/" are
    /// launcher files. The installed version is kept in the install folder's "version.txt".
    /// </summary>
    public class GameUpdater
    {
        private const string VersionFileName = "version.txt";
        private readonly GameCommon game;
        private readonly string server;
        private string[] latest = new string[0];

        public GameUpdater(GameCommon game, string server)
        {
            this.game = game;
            this.server = server.TrimEnd('/');
        }

        public bool HasUpdates { get; private set; }

        public bool HasLauncherUpdates { get; private set; }

        public bool IsGameDownloaded { get; private set; }

        public async Task CheckForUpdates()
        {
            using (var client = new HttpClient())
            {
                latest = (await client.GetStringAsync(GameUrl(VersionFileName))).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }

            var installedFile = Path.Combine(game.GameInstallFullPath, VersionFileName);
            var installed = File.Exists(installedFile) ? File.ReadAllText(installedFile).Trim() : string.Empty;
            HasUpdates = latest.Length > 0 && latest[0].Trim() != installed;
        }

        public async Task DownloadUpdates()
        {
            var package = Path.GetTempFileName();
            try
            {
                using (var client = new HttpClient())
                using (var source = await client.GetStreamAsync(GameUrl(latest[0].Trim() + ".zip")))
                using (var target = File.Create(package))
                {
                    await source.CopyToAsync(target);
                }

                using (var archive = ZipFile.OpenRead(package))
                {
                    HasLauncherUpdates = archive.Entries.Any(e => e.FullName.StartsWith("launcher/", StringComparison.OrdinalIgnoreCase));
                    archive.ExtractToDirectory(game.GameInstallFullPath, true);
                }

                File.WriteAllText(Path.Combine(game.GameInstallFullPath, VersionFileName), latest[0].Trim());
                if (HasLauncherUpdates && latest.Length > 1)
                {
                    game.LauncherVersion = latest[1].Trim();
                }

                IsGameDownloaded = true;
            }
            finally
            {
                File.Delete(package);
            }
        }

        private string GameUrl(string fileName)
        {
            return string.Concat(server, "/", game.GameCode, "/", fileName);
        }
    }
}
