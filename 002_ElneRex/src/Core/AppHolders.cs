using Fenberia.Controls;
using Fenberia.Data;
using CommonServiceLocator;
using ElneRex;
using ElneRex.Settings;
using ElneRex.ViewModels;

namespace Core
{
    /// <summary>
    /// Proxies the start of App calls: the alert window, the launch arguments, the launcher
    /// service and the auto-run setting.
    /// </summary>
    internal sealed class AmberBeacon
    {
        internal static AlertWindow Invoke()
        {
            return new AlertWindow();
        }
    }

    internal sealed class StaticHolder0182
    {
        internal static void Call(AlertWindow alert, string title)
        {
            alert.Title = title;
        }
    }

    internal sealed class InstanceHolder091
    {
        internal static void Call(AlertWindow alert, string message)
        {
            alert.SetMessage(message);
        }
    }

    internal sealed class Holder116
    {
        internal static void Call(AlertWindow alert, string hyperlinkText)
        {
            alert.SetHyperlinkText(hyperlinkText);
        }
    }

    internal sealed class Harvester
    {
        internal static void Call(AlertWindow alert, string hyperlinkUri)
        {
            alert.SetHyperlinkUri(hyperlinkUri);
        }
    }

    internal sealed class SharedHolder108
    {
        internal static bool? Call(AlertWindow alert)
        {
            return alert.ShowDialog();
        }
    }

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

    internal sealed class SingletonHolder0174
    {
        internal static AppArgs Invoke()
        {
            return AppArgs.Instance;
        }
    }

    internal sealed class SingletonHolder0154
    {
        internal static string Invoke()
        {
            return AppArgs.Instance.GameId;
        }
    }

    internal sealed class FleetZenith
    {
        internal static string Call(AppArgs args)
        {
            return args.ServiceRegion;
        }
    }

    internal sealed class Scheduler
    {
        internal static ServiceNetworks Call(AppArgs args)
        {
            return args.ServiceNetwork;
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

    internal sealed class DefaultHolder078
    {
        internal static bool Invoke(ServiceRegion first, ServiceRegion second)
        {
            return first == second;
        }
    }

    internal sealed class InstanceHolder075
    {
        internal static string Invoke()
        {
            return App.GetVersionString();
        }
    }
}
