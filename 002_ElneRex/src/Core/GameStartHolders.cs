using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Fenberia.Data;
using Fenberia.Data.Enums;
using ElneRex.Helpers;

namespace Core
{
    /// <summary>
    /// Proxies of the checks a game start runs (MainWindowViewModel.PrepareGameAsync): roles, the
    /// game's install folder and executable, its versions and the error popup.
    /// </summary>
    internal sealed class GameRoleCheckCaller { internal static Task<bool> Invoke(Game game) { return RoleHelper.CheckRolesAsync(game); } }
    internal sealed class GameInstallFolderReader { internal static string Call(Game game) { return game.InstallPath; } }
    internal sealed class GameExeFileNameReader { internal static string Call(Game game) { return game.ExeFileName; } }
    internal sealed class GetPathFileNameCaller { internal static string Call(string exeFileName) { return Path.GetFileName(exeFileName); } }

    /// <summary>True when the executable lies in the install folder.</summary>
    internal sealed class GameExeExistsCheck
    {
        internal static bool Invoke(string installPath, string fileName)
        {
            return !string.IsNullOrEmpty(installPath) && !string.IsNullOrEmpty(fileName) && File.Exists(Path.Combine(installPath, fileName));
        }
    }

    /// <summary>The file version the executable carries; empty when it carries none.</summary>
    internal sealed class GameExeFileVersionReader
    {
        internal static string Invoke(string installPath, string fileName)
        {
            return FileVersionInfo.GetVersionInfo(Path.Combine(installPath, fileName)).FileVersion;
        }
    }

    internal sealed class UpdaterCurrentVersionReader { internal static string Call(Game game) { return game.Updater?.CurrentVersion; } }
    internal sealed class FullDownloadVersionReader { internal static string Call(Game game) { return game.FullDownloadVersion; } }
    internal sealed class CheckBeforeRunReader { internal static bool Call(Game game) { return game.CheckBeforeRun; } }

    /// <summary>Shows a launcher error: its code as the title over the detail text.</summary>
    internal sealed class ShowLauncherErrorCaller
    {
        internal static Task Invoke(CysaNoError error, string extErrorMessage, bool needRestart, FrameworkElement parent)
        {
            return PopupHelper.OpenAlertWindowAsync(extErrorMessage, title: error.ToString());
        }
    }
}
