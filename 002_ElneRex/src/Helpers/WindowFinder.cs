using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace ElneRex.Helpers
{
    /// <summary>
    /// The top-level windows whose title is the given text (user32, Windows only).
    /// </summary>
    public static class WindowFinder
    {
        private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        public static IList<IntPtr> FindWindows(string title)
        {
            var found = new List<IntPtr>();
            EnumWindows((hWnd, lParam) =>
            {
                var text = new StringBuilder(256);
                GetWindowText(hWnd, text, text.Capacity);
                if (text.ToString() == title)
                {
                    found.Add(hWnd);
                }
                return true;
            }, IntPtr.Zero);
            return found;
        }
    }
}
