/*
 * Receives start, progress and completion notifications, each with its own payload type.
 */
using GameUpdateService.Models;

namespace GameUpdateService.Updaters.Lineage1
{
    internal interface IL1Subscriber
    {
        void OnStarted(FileCountUpdateStarted obj);
        void OnProgress(FileCountReporter obj);
        void OnCompleted(L1UpdateResult obj);
    }
}
