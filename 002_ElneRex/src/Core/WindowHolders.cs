using System.Windows;
using Fenberia.Data;
using Fenberia.Data.Models.Games;
using ElneRex.Helpers;
using ElneRex.Models.MPlayer;
using ElneRex.MPlayerAgent;
using ElneRex.ViewModels;

namespace Core
{
    /// <summary>
    /// Proxies of sign-in and main window fields and of a game's updater.
    /// </summary>
    internal sealed class InstanceHolder543 { internal static void Invoke(SignInWindowViewModel vm, WindowState value) { vm.SignInWindowState = value; } }
    internal sealed class GentleAnchor { internal static void Invoke(SignInWindowViewModel vm, bool value) { vm.IsShowErrorMessage = value; } }
    internal sealed class DefaultHolder100 { internal static void Invoke(SignInWindowViewModel vm, bool value) { vm.IsBusy = value; } }
    internal sealed class KeenAnchor2 { internal static bool Invoke(SignInWindowViewModel vm) { return vm.IsBusy; } }
    internal sealed class InstanceHolder050 { internal static string Invoke(SignInWindowViewModel vm) { return vm.LoginName; } }
    internal sealed class SingletonHolder0473 { internal static bool Invoke(SignInWindowViewModel vm) { return vm.HasPassword; } }
    internal sealed class DefaultHolder066 { internal static string Invoke(SignInWindowViewModel vm) { return vm.NavigateErrorUrl; } }
    internal sealed class SingletonHolder50 { internal static Launcher Invoke(SignInWindowViewModel vm) { return vm.Launcher; } }

    internal sealed class InstanceHolder972 { internal static GameGroup Invoke(MainWindowViewModel vm) { return vm.SelectedGameGroup; } }
    internal sealed class SharedHolder030 { internal static IGameUpdater Call(Game game) { return game.Updater; } }
    internal sealed class IvoryHarbor { internal static void Call(GameWork work, IGameUpdater updater) { work.Updater = updater; } }
    internal sealed class InstanceHolder1067 { internal static Game Call(GameGroup group) { return group.SelectedGame; } }
    internal sealed class DefaultHolder125 { internal static NcStreamerRemoteManager Invoke() { return NcStreamerRemoteManager.Instance; } }
    internal sealed class InstanceHolder77 { internal static bool Call(NcStreamerRemoteManager manager) { return manager.IsConnected; } }
    internal sealed class Holder1353 { internal static MPlayerAgentManager Invoke() { return MPlayerAgentManager.Instance; } }
    internal sealed class InstanceHolder1172 { internal static void Call(MPlayerAgentManager manager, StartGameResponseCodes code) { manager.StartGameResponseCode = code; } }
}
