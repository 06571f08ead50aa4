using System;
using System.Linq;
using System.Reflection;

namespace ElneRex.Reflection
{
    /// <summary>
    /// Calls a method by name where the target has it: a missing method or one that throws is
    /// skipped, so optional steps (animations, popups) of a view model cannot break its flow.
    /// </summary>
    public static class ReflectionUtils
    {
        public static object DoCallMethodSafe(object target, string methodName, params object[] args)
        {
            args = args ?? new object[0];
            var method = target?.GetType()
                .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length <= args.Length);
            if (method == null)
            {
                return null;
            }

            try
            {
                return method.Invoke(target, args.Take(method.GetParameters().Length).ToArray());
            }
            catch (Exception ex)
            {
                AldeNo.Logger.Instance.Error(ex);
                return null;
            }
        }

        /// <summary>The method's result; the type's default when it is missing, fails or gives another type.</summary>
        public static T DoCallMethodSafe<T>(object target, string methodName, params object[] args)
        {
            return DoCallMethodSafe(target, methodName, args) is T result ? result : default(T);
        }
    }
}
