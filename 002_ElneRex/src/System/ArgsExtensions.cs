using System.Collections.Generic;
using System.Reflection;
using ElneRex;

namespace System
{
    public static class ArgsExtensions
    {
        /// <summary>
        /// Reads "/key:value", "-key=value" or a bare "/key" (empty value) from each argument. A
        /// key that ExecuteArgKeys names is stored under that field's name, any other key as
        /// given; keys compare without case and a later argument overrides an earlier one. An
        /// argument without a key is skipped.
        /// </summary>
        public static Dictionary<string, string> ParseToDictionary(this string[] args)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (args == null) return result;

            foreach (var arg in args)
            {
                var text = arg?.Trim().TrimStart('/', '-');
                if (string.IsNullOrEmpty(text)) continue;

                int separator = text.IndexOfAny(new[] { ':', '=' });
                string key = separator < 0 ? text : text.Substring(0, separator).Trim();
                if (key.Length == 0) continue;

                string value = separator < 0 ? string.Empty : text.Substring(separator + 1).Trim().Trim('"');
                result[ToArgName(key)] = value;
            }
            return result;
        }

        private static string ToArgName(string key)
        {
            foreach (var field in typeof(ExecuteArgKeys).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (string.Equals(field.GetValue(null) as string, key, StringComparison.OrdinalIgnoreCase))
                    return field.Name;
            }
            return key;
        }
    }
}
