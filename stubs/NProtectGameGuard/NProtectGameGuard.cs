// Stand-in for NProtect's GameGuard anti-cheat control (not served): the launcher's hold on it, which a third-party
// sign-in page may suspend. No GameGuard control is loaded here, so there is no suspended guard to bring back.
namespace Fenberia.OCX
{
    public static class NProtectGameGuard
    {
        public static void Restore()
        {
        }
    }
}
