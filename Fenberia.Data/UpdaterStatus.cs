namespace Fenberia.Data
{
    public enum UpdaterStatus
    {
        None,
        Install,
        Update,
        UpdateNeeded,
        Updating,
        Recovering,
        Repair,
        FileCheck,
        FileChecking,
        Cancelling,
        Standby,
        End,
        Idle,
        Start,
        Waitting,
        Paused,
        Interrupted,
        NoRepair,
        GeneratingCache,
        Failed
    }
}
