namespace Fenberia.Data
{
    /// <summary>What an updater's progress report counts.</summary>
    public enum UpdaterEventType
    {
        Download,
        Patching,
        Verify
    }
}
