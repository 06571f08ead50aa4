/*
 * The stages an update reports, from Idle to Done, plus Recovering.
 */
namespace GameUpdateService.Updaters.Lineage1
{
    public enum L1UpdatePhase
    {
        Idle = 0,
        Downloading = 1,
        Packing = 2,
        Optimizing = 3,
        Done = 4,
        Recovering = 5
    }
}
