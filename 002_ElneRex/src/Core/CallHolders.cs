using System;
using System.Collections.Generic;
using AldeNo;
using Fenberia.Infrastructure;

namespace Core
{
    /// <summary>
    /// Call proxies for string, delegate, log and telemetry calls.
    /// </summary>
    internal sealed class InstanceHolder0734
    {
        internal static bool Invoke(string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }

    internal sealed class InstanceHolder0374
    {
        internal static bool Call(string first, string second)
        {
            return string.Equals(first, second);
        }
    }

    internal sealed class InstanceHolder098
    {
        internal static bool Invoke(string first, string second)
        {
            return !string.Equals(first, second);
        }
    }

    internal sealed class Holder1053
    {
        internal static string Invoke(string format, object arg0, object arg1)
        {
            return string.Format(format, arg0, arg1);
        }
    }

    internal sealed class InstanceHolder1073
    {
        internal static string Invoke(string first, string second)
        {
            return string.Concat(first, second);
        }
    }

    internal sealed class StaticHolder095
    {
        internal static Delegate Invoke(Delegate source, Delegate value)
        {
            return Delegate.Remove(source, value);
        }
    }

    internal sealed class InstanceHolder0985
    {
        internal static Delegate Invoke(Delegate first, Delegate second)
        {
            return Delegate.Combine(first, second);
        }
    }

    internal sealed class BoolActionCaster
    {
        internal static Action<bool> Cast(Delegate value)
        {
            return (Action<bool>)value;
        }
    }

    internal sealed class DuskyFerry
    {
        internal static Logger Invoke()
        {
            return Logger.Instance;
        }
    }

    internal sealed class InstanceHolder129
    {
        internal static void Call(Logger logger, string message)
        {
            logger.Info(message);
        }
    }

    internal sealed class SingletonHolder0853
    {
        internal static void Call(Logger logger, string message)
        {
            logger.Debug(message);
        }
    }

    internal sealed class InstanceHolder1242
    {
        internal static void Invoke(string message)
        {
            Logger.Instance.Info(message);
        }
    }

    internal sealed class InstanceHolder36
    {
        internal static void Invoke(string name, string value)
        {
            AppInsights.SetCustomProperty(name, value);
        }
    }

    internal sealed class SingletonHolder0612
    {
        internal static void Invoke(string instrumentationKey, string appVersion, string userAgent)
        {
            AppInsights.Init(instrumentationKey, appVersion, userAgent);
        }
    }

    internal sealed class Holder972
    {
        internal static void Invoke(string eventName)
        {
            AppInsights.TrackEvent(eventName);
        }
    }
    internal sealed class InstanceHolder046
    {
        internal static bool Invoke(string first, string second)
        {
            return string.Equals(first, second);
        }
    }

    internal sealed class Holder302
    {
        internal static bool Call<T>(IList<T> list, T item)
        {
            return list.Contains(item);
        }
    }

    internal sealed class SingletonHolder1122
    {
        internal static bool Call<T>(IList<T> list, T item)
        {
            return list.Remove(item);
        }
    }

    internal sealed class SingletonHolder0742
    {
        internal static void Call<T>(IList<T> list, int index, T item)
        {
            list.Insert(index, item);
        }
    }

    internal sealed class InstanceHolder82
    {
        internal static void Call<T>(IList<T> list, T item)
        {
            list.Add(item);
        }
    }
    internal sealed class InstanceHolder148
    {
        /// <summary>
        /// Never assigned, so it stays null until a region setting is stored.
        /// </summary>
        internal static ElneRex.Settings.GameRegionSetting RegionSetting;
    }
}
