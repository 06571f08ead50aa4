using System;
using System.Runtime.InteropServices;

namespace ElneRex.Helpers
{
    /// <summary>
    /// user32 calls and window messages of the main window (Windows only).
    /// </summary>
    public static class Win32Helper
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// The launcher's own window messages (WM_APP range); CYSANO_DESTROY asks the running
        /// launcher to shut down.
        /// </summary>
        public enum CustomWindowMessage
        {
            CYSANO_DESTROY = 0x8000 + 1
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetClientRect(IntPtr hWnd, ref RECT rect);
    }

    /// <summary>
    /// The machine's memory as GlobalMemoryStatusEx reports it (Windows only).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class MemoryStatusEx
    {
        public uint dwLength = (uint)Marshal.SizeOf(typeof(MemoryStatusEx));
        public uint dwMemoryLoad;
        public ulong ullTotalPhys;
        public ulong ullAvailPhys;
        public ulong ullTotalPageFile;
        public ulong ullAvailPageFile;
        public ulong ullTotalVirtual;
        public ulong ullAvailVirtual;
        public ulong ullAvailExtendedVirtual;

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GlobalMemoryStatusEx([In, Out] MemoryStatusEx buffer);

        /// <summary>Null when the reading fails.</summary>
        public static MemoryStatusEx GetMemoryStatus()
        {
            var status = new MemoryStatusEx();
            return GlobalMemoryStatusEx(status) ? status : null;
        }
    }
}
