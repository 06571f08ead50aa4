using PRIRAVIO.Lineage1;

namespace GameUpdateService.Updaters.Lineage1.States
{
    /// <summary>
    ///     다운로드(다운로드) 상태 클래스
    /// </summary>
    internal class L1DownloadingState : L1FileUpdateStateBase
    {
        public L1DownloadingState(L1UpdateManager updateManager) : base(updateManager)
        {
        }

        /// <summary>
        ///     L1 업데이트 상태 단계
        /// </summary>
        public override L1UpdatePhase Phase => L1UpdatePhase.Downloading;

        /// <summary>
        ///     업데이트 원자 상태
        /// </summary>
        public override bool IsUpdating => true;

        protected override void TransitionWithResult(L1UpdateResult result)
        {
            // A result that did not complete (canceled, halted, or with errors, which L1UpdateResult
            // turns into Error) ends the run at Done. Otherwise downloading is followed by packing.
            UpdateManager.UpdateState = result.State != L1ResultState.Completed ? (IL1UpdateState)new L1DoneState(UpdateManager, LastResult) : new L1PackingState(UpdateManager);

            // The new state is started at once, so states hand off to each other synchronously.
            UpdateManager.UpdateState.Start();
        }

        protected override void ProcessStart()
        {
            // The progress callback is registered before the download starts, so the first report
            // isn't lost.
            UpdateManager.Updater.SetDownloadProgress((ProgressInfo info) => OnUpdating(info));
            UpdateManager.Updater.StartDownload();
        }

        protected override void ProcessStop()
        {
            UpdateManager.Updater.StopDownload();
        }
    }
}
