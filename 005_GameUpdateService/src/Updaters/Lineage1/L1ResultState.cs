/*
 * How an update run ended: completed, canceled or failed.
 */
namespace GameUpdateService.Updaters.Lineage1
{
    public enum L1ResultState
    {
        Completed = 0,
        Canceled = 1,
        Error = 2
    }
}
