/*
 * Starting state that hands off immediately: when started, it installs a recovering state if
 * RecoveryMode is set and a downloading state otherwise, then starts it.
 */
namespace GameUpdateService.Updaters.Lineage1.States
{
    /// <summary>
    ///     대기(초기) 상태 클래스
    /// </summary>
    internal class L1IdleState : L1UpdateStateBase
    {
        public L1IdleState(L1UpdateManager updateManager) : base(updateManager)
        {
        }

        /// <summary>
        ///     업데이트 상태 단계
        /// </summary>
        public override L1UpdatePhase Phase => L1UpdatePhase.Idle;

        /// <summary>
        ///     업데이트 원자 상태
        /// </summary>
        public override bool IsUpdating => false;

        public bool RecoveryMode { get; set; }

        public override void TransitionState()
        {
            // The assignment goes through the manager's UpdateState setter, so handlers move to
            // the new state before its Start raises any events.
            UpdateManager.UpdateState = RecoveryMode ? (IL1UpdateState)new L1RecoveringState(UpdateManager) : new L1DownloadingState(UpdateManager);

            UpdateManager.UpdateState.Start();
        }

        protected override void ProcessStart()
        {
            TransitionState();
        }
    }
}
