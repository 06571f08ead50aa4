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
    }
}
