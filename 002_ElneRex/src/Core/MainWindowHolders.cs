using System;
using System.IO;
using System.Threading.Tasks;
using Fenberia.Data;
using ElneRex;
using ElneRex.Helpers;
using ElneRex.ViewModels;

namespace Core
{
    /// <summary>
    /// Proxies of the main window's game install flow (MainWindowViewModel.ExecuteWhenLaunchingGame)
    /// and its forced close.
    /// </summary>
    internal sealed class CheckRolesCaller { internal static Task<bool> Invoke(Game game) { return RoleHelper.CheckRolesAsync(game); } }

    /// <summary>True while the game runs, so nothing is installed over it.</summary>
    internal sealed class GameRunningChecker { internal static Task<bool> Invoke(Game game) { return Task.FromResult(GameRunningManager.Instance.IsRunningGame(game.GetCode())); } }

    internal sealed class SelectedGameGroupReader { internal static GameGroup Call(LauncherServiceLocator locator) { return LauncherService.Instance.SelectedGameGroup; } }

    /// <summary>True when the game has no install folder yet: a new install in the region and language.</summary>
    internal sealed class NewInstallChecker
    {
        internal static bool Invoke(ServiceRegion region, string language, string installPath)
        {
            return string.IsNullOrEmpty(installPath) || !Directory.Exists(installPath);
        }
    }

    internal sealed class BoolPassThrough { internal static bool Invoke(bool value) { return value; } }

    /// <summary>The install agreement, asked before a new install.</summary>
    internal sealed class InstallAgreementDialogFactory { internal static RuntimeTypeHandle Create() { return typeof(InstallGameAgreementViewModel).TypeHandle; } }

    /// <summary>The install options (folder, language).</summary>
    internal sealed class InstallOptionDialogFactory { internal static RuntimeTypeHandle Create() { return typeof(GameInstallOptionViewModel).TypeHandle; } }

    internal sealed class ExitAppCaller { internal static void Invoke(LauncherServiceLocator locator) { locator.ExitApp(); } }
}
