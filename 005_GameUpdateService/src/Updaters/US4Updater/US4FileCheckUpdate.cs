/*
 * Runs the direct update with preparation progress scaled to the full 100 percent, returns true
 * from the after-cycle hook without further work, and reports downloads as a whole-number percent
 * of the total.
 */
using Fenberia.Data.Models.Update;
using AldeNo;
using System.Threading;
using System.Threading.Tasks;

namespace GameUpdateService.Updaters.US4Updater
{
    internal class US4FileCheckUpdate : US4DirectUpdate
    {
        protected override async Task StartUpdateAsync()
        {
            PreparationPercentage = 100;
            await base.StartUpdateAsync();
        }

        protected override async Task<bool> AfterUpdateCycleAsync()
        {
            return true;
        }

        protected override void OnProgress(long downloadSize)
        {
            // Interlocked.Add keeps the running total correct across concurrent calls; 250 of 1000
            // bytes gives 25, and a zero total gives 0 instead of dividing.
            Interlocked.Add(ref _CurrentDownloadSize, downloadSize);
            var downloadProgress =
                    _DownloadTotalSize == 0 ? 0 : (int)System.Math.Truncate((double)_CurrentDownloadSize / (double)_DownloadTotalSize * 100);
            this.OnUpdateProgress(downloadProgress, _CurrentDownloadSize);
        }
    }
}
