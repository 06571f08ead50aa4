using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;
using Localization.Resx;

namespace Core
{
    /// <summary>
    /// Proxies of the C# dynamic-call machinery: binders, call sites and their targets.
    /// </summary>
    internal sealed class ConvertBinderFactory
    {
        internal static CallSiteBinder Invoke(CSharpBinderFlags flags, Type type, Type context)
        {
            return Binder.Convert(flags, type, context);
        }
    }

    internal sealed class GetMemberBinderFactory
    {
        internal static CallSiteBinder Invoke(CSharpBinderFlags flags, string name, Type context, IEnumerable<CSharpArgumentInfo> argumentInfo)
        {
            return Binder.GetMember(flags, name, context, argumentInfo);
        }
    }

    internal sealed class InvokeMemberBinderFactory
    {
        internal static CallSiteBinder Invoke(CSharpBinderFlags flags, string name, IEnumerable<Type> typeArguments, Type context, IEnumerable<CSharpArgumentInfo> argumentInfo)
        {
            return Binder.InvokeMember(flags, name, typeArguments, context, argumentInfo);
        }
    }

    internal sealed class StringResultSiteFactory
    {
        internal static CallSite<Func<CallSite, object, string>> Invoke(CallSiteBinder binder)
        {
            return CallSite<Func<CallSite, object, string>>.Create(binder);
        }
    }

    internal sealed class ObjectResultSiteFactory
    {
        internal static CallSite<Func<CallSite, object, object>> Invoke(CallSiteBinder binder)
        {
            return CallSite<Func<CallSite, object, object>>.Create(binder);
        }
    }

    internal sealed class StringActionSiteFactory
    {
        internal static CallSite<Action<CallSite, object, string>> Invoke(CallSiteBinder binder)
        {
            return CallSite<Action<CallSite, object, string>>.Create(binder);
        }
    }

    internal sealed class StringCallSiteCache
    {
        /// <summary>
        /// Built on first use and then reused.
        /// </summary>
        internal static CallSite<Action<CallSite, object, string>> SetStringSite;
    }

    internal sealed class ObjectResultSiteCaller
    {
        internal static object Call(Func<CallSite, object, object> target, CallSite site, object value)
        {
            return target(site, value);
        }
    }

    internal sealed class StringResultSiteCaller
    {
        internal static string Call(Func<CallSite, object, string> target, CallSite site, object value)
        {
            return target(site, value);
        }
    }

    internal sealed class StringActionSiteCaller
    {
        internal static void Call(Action<CallSite, object, string> target, CallSite site, object value, string argument)
        {
            target(site, value, argument);
        }
    }

    internal sealed class GetTypeFromHandleCaller
    {
        internal static Type Invoke(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }
    }

    internal sealed class StringType
    {
        internal static RuntimeTypeHandle GetTypeHandle()
        {
            return typeof(string).TypeHandle;
        }
    }

    internal sealed class CSharpArgumentInfoArrayFactory
    {
        internal static CSharpArgumentInfo[] CreateArray(int length)
        {
            return new CSharpArgumentInfo[length];
        }
    }

    internal sealed class CSharpArgumentInfoFactory
    {
        internal static CSharpArgumentInfo Invoke(CSharpArgumentInfoFlags flags, string name)
        {
            return CSharpArgumentInfo.Create(flags, name);
        }
    }

    internal sealed class NullTextHolder
    {
        /// <summary>
        /// Never assigned, so it stays null: the unnamed argument of a dynamic call.
        /// </summary>
        internal static string Text;
    }

    internal sealed class LocalizedTextSourceReader
    {
        private static readonly TextSource Source = new TextSource();

        /// <summary>
        /// The shared text source: each member read by name gives that text in the current
        /// language, and a one-string call changes the language.
        /// </summary>
        internal static object Invoke()
        {
            return Source;
        }

        private sealed class TextSource : DynamicObject
        {
            public override bool TryGetMember(GetMemberBinder binder, out object result)
            {
                result = Resources.ResourceManager.GetString(binder.Name, Resources.Culture);
                return true;
            }

            public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
            {
                result = null;
                if (args.Length != 1 || !(args[0] is string language || args[0] == null))
                    return false;

                var name = args[0] as string;
                Resources.Culture = string.IsNullOrEmpty(name) ? null : CultureInfo.GetCultureInfo(name);
                return true;
            }
        }
    }
}
