/*
 * One state of the update manager's state machine: it exposes its phase and whether it is
 * updating, can start, stop or transition, and raises start, progress and completion events.
 */
using GameUpdateService.Models;
using System;

namespace GameUpdateService.Updaters.Lineage1.States
{
    interface IL1UpdateState
    {
        L1UpdateManager UpdateManager { get; }
        L1UpdatePhase Phase { get; }
        bool IsUpdating { get; }

        void Start();
        void Stop();
        void TransitionState();

        event EventHandler<FileCountUpdateStarted> Started;
        event EventHandler<FileCountReporter> Progress;
        event EventHandler<L1UpdateResult> Completed;
    }
}
