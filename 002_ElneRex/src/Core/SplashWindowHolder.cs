/*
 * Exposes a single splash window reference as static state, null until assigned.
 */
using ElneRex.Views;

namespace Core
{
    internal sealed class SplashWindowHolder
    {
        internal static SplashWindow SplashWindow;
    }
}
