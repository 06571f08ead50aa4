using System;
using System.Collections.Generic;
using AldeNo;
using Fenberia.Infrastructure;

namespace Core
{
    /// <summary>
    /// Call proxies for string, delegate, log and telemetry calls.
    /// </summary>
    internal sealed class StringIsNullOrEmptyCaller
    {
        internal static bool Invoke(string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }

    internal sealed class ServiceCodeEqualsCaller
    {
        internal static bool Call(string first, string second)
        {
            return string.Equals(first, second);
        }
    }

    internal sealed class LanguageCodeNotEqualsCaller
    {
        internal static bool Invoke(string first, string second)
        {
            return !string.Equals(first, second);
        }
    }

    internal sealed class StringFormatCaller
    {
        internal static string Invoke(string format, object arg0, object arg1)
        {
            return string.Format(format, arg0, arg1);
        }
    }

    internal sealed class StringConcatCaller
    {
        internal static string Invoke(string first, string second)
        {
            return string.Concat(first, second);
        }
    }

    internal sealed class DelegateRemoveCaller
    {
        internal static Delegate Invoke(Delegate source, Delegate value)
        {
            return Delegate.Remove(source, value);
        }
    }

    internal sealed class DelegateCombineCaller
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

    internal sealed class LoggerInstanceReader
    {
        internal static Logger Invoke()
        {
            return Logger.Instance;
        }
    }

    internal sealed class LoggerInfoCaller
    {
        internal static void Call(Logger logger, string message)
        {
            logger.Info(message);
        }
    }

    internal sealed class LoggerDebugCaller
    {
        internal static void Call(Logger logger, string message)
        {
            logger.Debug(message);
        }
    }

    internal sealed class DefaultLoggerInfoCaller
    {
        internal static void Invoke(string message)
        {
            Logger.Instance.Info(message);
        }
    }

    internal sealed class AppInsightsSetPropertyCaller
    {
        internal static void Invoke(string name, string value)
        {
            AppInsights.SetCustomProperty(name, value);
        }
    }

    internal sealed class AppInsightsInitCaller
    {
        internal static void Invoke(string instrumentationKey, string appVersion, string userAgent)
        {
            AppInsights.Init(instrumentationKey, appVersion, userAgent);
        }
    }

    internal sealed class AppInsightsTrackEventCaller
    {
        internal static void Invoke(string eventName)
        {
            AppInsights.TrackEvent(eventName);
        }
    }
    internal sealed class WorkNameEqualsCaller
    {
        internal static bool Invoke(string first, string second)
        {
            return string.Equals(first, second);
        }
    }

    internal sealed class ListContainsCaller
    {
        internal static bool Call<T>(IList<T> list, T item)
        {
            return list.Contains(item);
        }
    }

    internal sealed class ListRemoveCaller
    {
        internal static bool Call<T>(IList<T> list, T item)
        {
            return list.Remove(item);
        }
    }

    internal sealed class ListInsertCaller
    {
        internal static void Call<T>(IList<T> list, int index, T item)
        {
            list.Insert(index, item);
        }
    }

    internal sealed class ListAddCaller
    {
        internal static void Call<T>(IList<T> list, T item)
        {
            list.Add(item);
        }
    }
    internal sealed class RegionSettingHolder
    {
        /// <summary>
        /// Never assigned, so it stays null until a region setting is stored.
        /// </summary>
        internal static ElneRex.Settings.GameRegionSetting RegionSetting;
    }
}
