/*
 * Contract for stepping through update progress: counters, a percentage, MoveNext and Reset, plus
 * async refresh and update checks.
 */
using System.Threading.Tasks;

namespace GameUpdateService.Updaters.Lineage1
{
    interface IL1ProgressController
    {
        int ProgressCount { get; }
        float ProgressPercent { get; }
        int UpdateCount { get; }
        bool IsContinuous { get; set; }

        void MoveNext();
        void Reset();

        Task Refresh();

        Task<bool> HasUpdate();
    }
}
