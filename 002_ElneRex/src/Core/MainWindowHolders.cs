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
    internal sealed class SingletonHolder0214 { internal static Task<bool> Invoke(Game game) { return RoleHelper.CheckRolesAsync(game); } }

    /// <summary>True while the game runs, so nothing is installed over it.</summary>
    internal sealed class InstanceHolder792 { internal static Task<bool> Invoke(Game game) { return Task.FromResult(GameRunningManager.Instance.IsRunningGame(game.GetCode())); } }

    internal sealed class SingletonHolder0814 { internal static GameGroup Call(LauncherServiceLocator locator) { return LauncherService.Instance.SelectedGameGroup; } }

    /// <summary>True when the game has no install folder yet: a new install in the region and language.</summary>
    internal sealed class GlossySaddle
    {
        internal static bool Invoke(ServiceRegion region, string language, string installPath)
        {
            return string.IsNullOrEmpty(installPath) || !Directory.Exists(installPath);
        }
    }

    internal sealed class SingletonHolder78 { internal static bool Invoke(bool value) { return value; } }

    /// <summary>The install agreement, asked before a new install.</summary>
    internal sealed class FirstDialogFactory { internal static RuntimeTypeHandle Create() { return typeof(InstallGameAgreementViewModel).TypeHandle; } }

    /// <summary>The install options (folder, language).</summary>
    internal sealed class SecondDialogFactory { internal static RuntimeTypeHandle Create() { return typeof(GameInstallOptionViewModel).TypeHandle; } }

    internal sealed class StaticHolder1002 { internal static void Invoke(LauncherServiceLocator locator) { locator.ExitApp(); } }
}
