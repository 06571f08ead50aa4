using Fenberia.Data;
using CommonServiceLocator;
using ElneRex;
using ElneRex.Settings;
using ElneRex.ViewModels;

namespace Core
{
    /// <summary>
    /// Proxies App calls into the launcher service, the auto-run setting and App itself.
    /// </summary>
    internal sealed class AutoLauncherRunReader
    {
        internal static int Invoke()
        {
            return AppSettings.AutoLauncherRun;
        }
    }

    internal sealed class AutoLauncherRunWriter
    {
        internal static void Invoke(int value)
        {
            AppSettings.AutoLauncherRun = value;
        }
    }

    internal sealed class LauncherServiceLocatorReader
    {
        internal static LauncherServiceLocator Invoke()
        {
            return (LauncherServiceLocator)ServiceLocator.Current.GetInstance<ILauncherServiceProvider>();
        }
    }

    internal sealed class ServiceNetworkReader
    {
        internal static ServiceNetworks Call(LauncherServiceLocator locator)
        {
            return locator.ServiceNetwork;
        }
    }

    internal sealed class ServiceRegionReader
    {
        internal static ServiceRegion Call(LauncherServiceLocator locator)
        {
            return locator.GetServiceRegion();
        }
    }
}
