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
    internal sealed class AlertWindowFactory
    {
        internal static AlertWindow Invoke()
        {
            return new AlertWindow();
        }
    }

    internal sealed class AlertTitleWriter
    {
        internal static void Call(AlertWindow alert, string title)
        {
            alert.Title = title;
        }
    }

    internal sealed class AlertMessageWriter
    {
        internal static void Call(AlertWindow alert, string message)
        {
            alert.SetMessage(message);
        }
    }

    internal sealed class AlertHyperlinkTextWriter
    {
        internal static void Call(AlertWindow alert, string hyperlinkText)
        {
            alert.SetHyperlinkText(hyperlinkText);
        }
    }

    internal sealed class AlertHyperlinkUriWriter
    {
        internal static void Call(AlertWindow alert, string hyperlinkUri)
        {
            alert.SetHyperlinkUri(hyperlinkUri);
        }
    }

    internal sealed class AlertShowDialogCaller
    {
        internal static bool? Call(AlertWindow alert)
        {
            return alert.ShowDialog();
        }
    }

    internal sealed class AppArgsReader
    {
        internal static AppArgs Invoke()
        {
            return AppArgs.Instance;
        }
    }

    internal sealed class AppArgsGameIdReader
    {
        internal static string Invoke()
        {
            return AppArgs.Instance.GameId;
        }
    }

    internal sealed class AppArgsServiceRegionReader
    {
        internal static string Call(AppArgs args)
        {
            return args.ServiceRegion;
        }
    }

    internal sealed class AppArgsServiceNetworkReader
    {
        internal static ServiceNetworks Call(AppArgs args)
        {
            return args.ServiceNetwork;
        }
    }

    internal sealed class ServiceRegionEqualsCaller
    {
        internal static bool Invoke(ServiceRegion first, ServiceRegion second)
        {
            return first == second;
        }
    }

    internal sealed class ProcessPathReader
    {
        internal static string Invoke()
        {
            return Environment.ProcessPath;
        }
    }

    internal sealed class AutoRunRegistryWriter
    {
        internal static void Invoke(string name, string value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
            {
                key.SetValue(name, value);
            }
        }
    }

    internal sealed class AutoRunRegistryDeleteCaller
    {
        internal static void Invoke(string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true))
            {
                key?.DeleteValue(name, false);
            }
        }
    }

    internal sealed class IntParseCaller
    {
        internal static int Invoke(string value)
        {
            return int.Parse(value);
        }
    }

    internal sealed class CommonDataCodeReader
    {
        internal static string Call(CommonData data)
        {
            return data.Code;
        }
    }

    internal sealed class MicrophoneCodeReader
    {
        internal static string Call(CommonData data)
        {
            return data.Code;
        }
    }

    internal sealed class CommonDataNumericCodeReader
    {
        internal static int Call(CommonData data)
        {
            return int.Parse(data.Code);
        }
    }

    internal sealed class CommonDataAtIndexReader
    {
        internal static CommonData Call(IList<CommonData> items, int index)
        {
            return items.ElementAt(index);
        }
    }

    internal sealed class NonZeroChecker { internal static bool Invoke(int value) { return value != 0; } }
}
