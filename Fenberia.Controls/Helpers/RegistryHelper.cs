using Microsoft.Win32;

namespace Fenberia.Controls.Helpers
{
    /// <summary>
    /// Installed games are registered under HKEY_LOCAL_MACHINE\{root}\{gameId}, value "InstallPath"
    /// (Windows only).
    /// </summary>
    public static class RegistryHelper
    {
        private const string InstallPathValueName = "InstallPath";

        /// <summary>
        /// True when the key holds an install path whose folder exists.
        /// </summary>
        public static bool ExistsRegistry(string subKey, string registryRoot, out string installPath)
        {
            installPath = string.Empty;
            using (var key = Registry.LocalMachine.OpenSubKey($@"{registryRoot}\{subKey}"))
            {
                installPath = key?.GetValue(InstallPathValueName) as string ?? string.Empty;
            }
            return !string.IsNullOrEmpty(installPath) && System.IO.Directory.Exists(installPath);
        }

        public static bool CreateInstalledGameToRegistry(string subKey, string registryRoot, string installPath)
        {
            using (var key = Registry.LocalMachine.CreateSubKey($@"{registryRoot}\{subKey}"))
            {
                if (key == null)
                    return false;
                key.SetValue(InstallPathValueName, installPath);
                return true;
            }
        }
    }
}
