namespace Fenberia.Data.Common
{
    /// <summary>What the launcher does when the last running game ends; stored as its number.</summary>
    public enum QuitMode
    {
        None,
        ExitNCClient,
        LockCompute,
        Shutdown
    }
}
