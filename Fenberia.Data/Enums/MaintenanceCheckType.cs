namespace Fenberia.Data.Enums
{
    /// <summary>Kind of an entry of the launcher's auth info list; Mode is the one whose link is the web token service.</summary>
    public enum MaintenanceCheckType
    {
        None,
        Mode
    }
}
