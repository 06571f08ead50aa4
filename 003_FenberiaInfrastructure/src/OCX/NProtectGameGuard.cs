namespace Fenberia.OCX
{
    /// <summary>
    /// The launcher's hold on the GameGuard anti-cheat control, which a third-party sign-in page may
    /// suspend. No GameGuard control is loaded in this build (no package or stand-in serves it), so
    /// there is no suspended guard to bring back and Restore leaves the process as it is.
    /// </summary>
    public static class NProtectGameGuard
    {
        public static void Restore()
        {
        }
    }
}
