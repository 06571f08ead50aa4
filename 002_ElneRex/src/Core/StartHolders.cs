using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Fenberia.Controls;
using Fenberia.Data;
using Fenberia.Data.Models;
using ElneRex;

namespace Core
{
    /// <summary>
    /// Proxies the start calls: the alert window, the launch arguments, service regions, the
    /// auto-run registry value and the setting lists' codes.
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

    internal sealed class DefaultHolder078
    {
        internal static bool Invoke(ServiceRegion first, ServiceRegion second)
        {
            return first == second;
        }
    }

    internal sealed class InstanceHolder1009
    {
        internal static string Invoke()
        {
            return Environment.ProcessPath;
        }
    }

    internal sealed class BriskHarbor2
    {
        internal static void Invoke(string name, string value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
            {
                key.SetValue(name, value);
            }
        }
    }

    internal sealed class InstanceHolder1004
    {
        internal static void Invoke(string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true))
            {
                key?.DeleteValue(name, false);
            }
        }
    }

    internal sealed class InstanceHolder1117
    {
        internal static int Invoke(string value)
        {
            return int.Parse(value);
        }
    }

    internal sealed class StaticHolder1062
    {
        internal static string Call(CommonData data)
        {
            return data.Code;
        }
    }

    internal sealed class InstanceHolder044
    {
        internal static string Call(CommonData data)
        {
            return data.Code;
        }
    }

    internal sealed class InstanceHolder027
    {
        internal static int Call(CommonData data)
        {
            return int.Parse(data.Code);
        }
    }

    internal sealed class InstanceHolder0684
    {
        internal static CommonData Call(IList<CommonData> items, int index)
        {
            return items.ElementAt(index);
        }
    }

    internal sealed class InstanceHolder1302 { internal static bool Invoke(int value) { return value != 0; } }
}
