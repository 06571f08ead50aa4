/*
 * Shared state behaviour: Start registers this state's finish callback with the provider, then
 * runs PrepareStart and ProcessStart in that order. The protected On methods raise the Started,
 * Progress and Completed events with the state itself as sender, which the manager casts back to
 * read the phase.
 */
using System;
using GameUpdateService.Models;
using PRIRAVIO.Lineage1;

namespace GameUpdateService.Updaters.Lineage1.States
{
    internal abstract class L1UpdateStateBase : IL1UpdateState
    {
        protected L1UpdateStateBase(L1UpdateManager updateManager)
        {
            UpdateManager = updateManager;
            // The finish state starts as INVALID until the provider reports one.
            LastUpdateModuleState = new FinishInfo(FinishInfo.FinishState.INVALID);
        }

        public event EventHandler<FileCountUpdateStarted> Started;
        public event EventHandler<FileCountReporter> Progress;
        public event EventHandler<L1UpdateResult> Completed;

        public L1UpdateManager UpdateManager { get; }
        public abstract L1UpdatePhase Phase { get; }
        public abstract bool IsUpdating { get; }

        /// <summary>
        /// Starts as INVALID and holds the finish info the provider last reported to this state;
        /// the file states map it to a result.
        /// </summary>
        protected FinishInfo LastUpdateModuleState { get; private set; }


        public void Start()
        {
            UpdateManager.Updater.SetFinishInfoCallback(OnFinish);
            OnStart();
        }

        private void OnStart()
        {
            PrepareStart();
            ProcessStart();
        }

        private void OnFinish(FinishInfo info)
        {
            LastUpdateModuleState = info;
        }

        public void Stop()
        {
            ProcessStop();
        }

        /// <summary>
        /// Does nothing by default; the idle and file states override it, and the done state leaves
        /// it empty, which ends the chain.
        /// </summary>
        public virtual void TransitionState()
        {
        }

        protected virtual void PrepareStart()
        {
        }

        protected abstract void ProcessStart();
        protected virtual void ProcessStop()
        {
        }

        protected virtual void OnStarted(FileCountUpdateStarted e)
        {
            Started?.Invoke(this, e);
        }

        protected virtual void OnProgress(FileCountReporter e)
        {
            Progress?.Invoke(this, e);
        }

        protected virtual void OnCompleted(L1UpdateResult e)
        {
            Completed?.Invoke(this, e);
        }
    }
}
