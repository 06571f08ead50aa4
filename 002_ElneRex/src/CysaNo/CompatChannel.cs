using System.Configuration;

namespace CysaNo
{
    /// <summary>
    /// The launcher's compatibility switches: the AntiClockOptimize setting ("1") turns on the
    /// warning about clock optimizing while the start page loads.
    /// </summary>
    public static class CompatChannel
    {
        public static bool NeedAntiClockOptimize()
        {
            return ConfigurationManager.AppSettings["AntiClockOptimize"] == "1";
        }
    }

    /// <summary>
    /// The clock-optimize warning window while it is shown; closed once the start page has loaded.
    /// </summary>
    public static class AntiClockOptimizeWarning
    {
        public static System.Windows.Window Window { get; set; }

        public static void Close()
        {
            Window?.Close();
            Window = null;
        }
    }
}
