/*
 * Recovery variant of the downloading state: it reports the Recovering phase and restores
 * executable files through the provider, but reuses the downloading state's transition, where
 * completed results go to packing, and its stop through StopDownload.
 */
using PRIRAVIO.Lineage1;

namespace GameUpdateService.Updaters.Lineage1.States
{
    /// <summary>
    /// 복구 상태 클래스
    /// </summary>
    internal class L1RecoveringState : L1DownloadingState
    {
        public L1RecoveringState(L1UpdateManager updateManager) : base(updateManager)
        {
        }

        public override L1UpdatePhase Phase => L1UpdatePhase.Recovering;

        public override bool IsUpdating => true;

        protected override void ProcessStart()
        {
            UpdateManager.Updater.SetDownloadProgress((ProgressInfo info) => OnUpdating(info));
            UpdateManager.Updater.RestoreExecutableFiles();
        }
    }
}
