using System;

namespace Fenberia.Data
{
    public class UpdaterProgressArgs : EventArgs
    {
        public UpdaterProgressArgs(UpdaterStatus status, UpdaterSubStatus subStatus, double currentDownloadSize, double downloadTotalSize)
        {
            Status = status;
            SubStatus = subStatus;
            CurrentDownloadSize = currentDownloadSize;
            DownloadTotalSize = downloadTotalSize;
        }

        public UpdaterStatus Status { get; }
        public UpdaterSubStatus SubStatus { get; }
        public double CurrentDownloadSize { get; }
        public double DownloadTotalSize { get; }

        /// <summary>What the progress counts: file checks verify, applying patches or installing patches, the rest downloads.</summary>
        public UpdaterEventType EventType =>
            SubStatus == UpdaterSubStatus.Verify || SubStatus == UpdaterSubStatus.RecoverFileCheck ? UpdaterEventType.Verify
            : SubStatus == UpdaterSubStatus.Install || SubStatus == UpdaterSubStatus.PatchUpdating ? UpdaterEventType.Patching
            : UpdaterEventType.Download;
    }
}
