/*
 * Builds a fixed table of game activity rules, each pairing an action name with a test on a
 * StatusChangedArgs, and holds it together with a logger. The constructor creates the default
 * logger and ten specifications in a set order. Both are exposed through settable properties, so a
 * caller can swap either one after construction.
 */
using System.Collections.Generic;
using Fenberia.Data;
using ElneRex.Sevice.GameActivity;

namespace ElneRex.Sevice.GameActivity
{
    public class GameAcitivityConfiguration : IGameAcitivityConfiguration
    {
        private IEnumerable<GameActivitySpecification> _specifications;
        private IGameActivityLogger _logger;

        public GameAcitivityConfiguration()
        {
            // The default logger is set before the rules are built and sends events through
            // GameActivityLogger.
            Logger = new GameActivityLogger();
            var specifications = new List<GameActivitySpecification>();

            // This is the strictest test, because all four fields must match. A NeedRestart status
            // with any SubStatus other than None fails it. ShowTorrentWindow below uses the same
            // four-way test.
            specifications.Add(new GameActivitySpecification("ShowUpdateWindow",
                d => d.Status == UpdaterStatus.NeedRestart &&
                     d.SubStatus == UpdaterSubStatus.None &&
                     d.FileTypeToFix == UpdateFileType.Update &&
                     d.UpdateType == UpdateType.ManualUpdate));
            // Only the file type and update type are checked, so this matches whatever the Status
            // is. ExtractFile, DownloadFilesList, DownloadFilesListFromGit and DownloadGameFiles
            // repeat this exact test.
            specifications.Add(new GameActivitySpecification("OpenZipBeforeUpdate",
                d => d.FileTypeToFix == UpdateFileType.Update &&
                     d.UpdateType == UpdateType.ManualUpdate));
            specifications.Add(new GameActivitySpecification("ShowTorrentWindow",
                d => d.Status == UpdaterStatus.NeedRestart &&
                     d.SubStatus == UpdaterSubStatus.None &&
                     d.FileTypeToFix == UpdateFileType.Update &&
                     d.UpdateType == UpdateType.ManualUpdate));
            specifications.Add(new GameActivitySpecification("ExtractFile",
                d => d.FileTypeToFix == UpdateFileType.Update &&
                     d.UpdateType == UpdateType.ManualUpdate));
            specifications.Add(new GameActivitySpecification("DownloadFilesList",
                d => d.FileTypeToFix == UpdateFileType.Update &&
                     d.UpdateType == UpdateType.ManualUpdate));
            specifications.Add(new GameActivitySpecification("DownloadFilesListFromGit",
                d => d.FileTypeToFix == UpdateFileType.Update &&
                     d.UpdateType == UpdateType.ManualUpdate));
            specifications.Add(new GameActivitySpecification("DownloadGameFiles",
                d => d.FileTypeToFix == UpdateFileType.Update &&
                     d.UpdateType == UpdateType.ManualUpdate));
            // AutoUpdate is allowed here as well, but only with the Update file type.
            specifications.Add(new GameActivitySpecification("StartDownloadViaTorrent",
                d => d.FileTypeToFix == UpdateFileType.Update &&
                     (d.UpdateType == UpdateType.ManualUpdate ||
                      d.UpdateType == UpdateType.AutoUpdate)));
            // This is the broadest rule, accepting Update or Fixes with either update type. Fixes
            // with AutoUpdate matches this rule and no other.
            specifications.Add(new GameActivitySpecification("DownaloadWithTorrent",
                d => (d.FileTypeToFix == UpdateFileType.Update ||
                      d.FileTypeToFix == UpdateFileType.Fixes) &&
                     (d.UpdateType == UpdateType.ManualUpdate ||
                      d.UpdateType == UpdateType.AutoUpdate)));
            // Fixes is accepted here but only for ManualUpdate. Fixes with ManualUpdate matches
            // this rule and DownaloadWithTorrent.
            specifications.Add(new GameActivitySpecification("CheckForAvailableUpdates",
                d => (d.FileTypeToFix == UpdateFileType.Update ||
                     d.FileTypeToFix == UpdateFileType.Fixes) &&
                     d.UpdateType == UpdateType.ManualUpdate));

            // The list keeps insertion order, and callers see it only as an IEnumerable.
            Specifications = specifications;
        }

        /// <summary>
        /// The setter replaces the whole rule set and does no null check.
        /// </summary>
        public IEnumerable<GameActivitySpecification> Specifications
        {
            get => _specifications;
            set => _specifications = value;
        }

        public IGameActivityLogger Logger
        {
            get => _logger;
            set => _logger = value;
        }
    }
}
