/*
 * Packing phase that registers a packing progress callback, starts packing on the provider and
 * stops packing on request; the result collected by the file state base always leads to a new done
 * state, whatever its state.
 */
using PRIRAVIO.Lineage1;

namespace GameUpdateService.Updaters.Lineage1.States
{
    /// <summary>
    ///     패킹(Zip) 상태 클래스
    /// </summary>
    internal class L1PackingState : L1FileUpdateStateBase
    {
        public L1PackingState(L1UpdateManager updateManager) : base(updateManager)
        {
        }

        /// <summary>
        ///     L1 업데이트 상태 단계
        /// </summary>
        public override L1UpdatePhase Phase => L1UpdatePhase.Packing;

        /// <summary>
        ///     업데이트 원자 상태
        /// </summary>
        public override bool IsUpdating => true;

        protected override void TransitionWithResult(L1UpdateResult result)
        {
            UpdateManager.UpdateState = new L1DoneState(UpdateManager, result);
            UpdateManager.UpdateState.Start();
        }

        protected override void ProcessStart()
        {
            // The progress callback is registered before packing starts, so the first reports
            // reach OnUpdating.
            UpdateManager.Updater.SetPackingProgress((ProgressInfo info) => OnUpdating(info));
            UpdateManager.Updater.StartPacking();
        }

        protected override void ProcessStop()
        {
            UpdateManager.Updater.StopPacking();
        }
    }
}
