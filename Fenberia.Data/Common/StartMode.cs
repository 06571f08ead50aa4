namespace Fenberia.Data.Common
{
    /// <summary>What the launcher window does when a game starts; stored as its number.</summary>
    public enum StartMode
    {
        None,
        Minimize,
        HideToTray,
        LockCompute
    }
}
