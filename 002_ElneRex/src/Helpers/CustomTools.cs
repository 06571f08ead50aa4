using System;

namespace ElneRex.Helpers
{
    /// <summary>
    /// Formatting of sizes shown in the install dialogs.
    /// </summary>
    public static class CustomTools
    {
        private static readonly string[] Units = { "B", "KB", "MB", "GB", "TB" };

        /// <summary>A byte count in the largest unit under which it stays at least 1, rounded to the given digits.</summary>
        public static string ConvertSizeToString(double size, int digits)
        {
            int unit = 0;
            while (size >= 1024 && unit < Units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            return string.Concat(Math.Round(size, digits).ToString(), " ", Units[unit]);
        }
    }
}
