/*
 * Chooses the setup-file downloader for a game from its FullDownloadType. Only KamuseXML gets a
 * dedicated downloader, built from config parsed out of FullDownloadUrl; every other value,
 * NCUpdate included, gets a plain SetupFileDownloader.
 */
namespace GameUpdateService.Updaters.SetupFileDownloader
{
	using Fenberia.Data;
	using Fenberia.Data.Models.Update;

	internal class SetupDownloaderFactory
	{
		public static ISetupFileDownloader Creator(Game game)
		{
			ISetupFileDownloader downloader;

			switch ((InstallerDownloadType)game.FullDownloadType)
			{
				case InstallerDownloadType.KamuseXML:
					var kamuseConfigData = new KamuseConfigData();
					kamuseConfigData.ParseKamuseConfigData(game.FullDownloadUrl);

					downloader = new SetupFileKamuseDownloader(kamuseConfigData);
					break;
				case InstallerDownloadType.NCUpdate:
					downloader = new SetupFileDownloader();
					break;
				default:
					downloader = new SetupFileDownloader();
					break;
			}

			return downloader;
		}
	}
}
