using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace ElneRex.Helpers
{
    /// <summary>
    /// The updater program the launcher hands over to (app.config key UpdaterName picks it).
    /// </summary>
    public static class UpdateSettings
    {
        public static string UpdaterName => ConfigurationManager.AppSettings[nameof(UpdaterName)];
    }

    /// <summary>
    /// Starts the updater program beside the launcher and ends when it exits.
    /// </summary>
    public static class UpdateRunner
    {
        public static Task RunAsync(string updater)
        {
            return Task.Run(() =>
            {
                using (Process process = Process.Start(new ProcessStartInfo(Path.Combine(System.AppContext.BaseDirectory, updater)) { UseShellExecute = true }))
                {
                    process?.WaitForExit();
                }
            });
        }
    }
}
