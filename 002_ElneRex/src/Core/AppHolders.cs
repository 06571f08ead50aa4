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
    internal sealed class SingletonHolder03
    {
        internal static int Invoke()
        {
            return AppSettings.AutoLauncherRun;
        }
    }

    internal sealed class InstanceHolder0463
    {
        internal static void Invoke(int value)
        {
            AppSettings.AutoLauncherRun = value;
        }
    }

    internal sealed class Holder1103
    {
        internal static LauncherServiceLocator Invoke()
        {
            return (LauncherServiceLocator)ServiceLocator.Current.GetInstance<ILauncherServiceProvider>();
        }
    }

    internal sealed class SingletonHolder0282
    {
        internal static ServiceNetworks Call(LauncherServiceLocator locator)
        {
            return locator.ServiceNetwork;
        }
    }

    internal sealed class InstanceHolder313
    {
        internal static ServiceRegion Call(LauncherServiceLocator locator)
        {
            return locator.GetServiceRegion();
        }
    }
}
