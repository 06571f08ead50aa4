using System.Diagnostics;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using Fenberia.Data;
using ElneRex.ViewModels;

namespace Core
{
    /// <summary>
    /// Proxies of sign-in and main window fields (apart from WindowHolders: build once those view models do).
    /// </summary>
    internal sealed class InstanceHolder543 { internal static void Invoke(SignInWindowViewModel vm, WindowState value) { vm.SignInWindowState = value; } }
    internal sealed class GentleAnchor { internal static void Invoke(SignInWindowViewModel vm, bool value) { vm.IsShowErrorMessage = value; } }
    internal sealed class DefaultHolder100 { internal static void Invoke(SignInWindowViewModel vm, bool value) { vm.HasPassword = value; } }
    internal sealed class KeenAnchor2 { internal static bool Invoke(SignInWindowViewModel vm) { return vm.IsBusy; } }
    internal sealed class InstanceHolder050 { internal static string Invoke(SignInWindowViewModel vm) { return vm.LoginName; } }
    internal sealed class SingletonHolder0473 { internal static bool Invoke(SignInWindowViewModel vm) { return vm.HasPassword; } }
    internal sealed class DefaultHolder066 { internal static string Invoke(SignInWindowViewModel vm) { return vm.NavigateErrorUrl; } }
    internal sealed class SingletonHolder50 { internal static Launcher Invoke(SignInWindowViewModel vm) { return vm.Launcher; } }
    internal sealed class InstanceHolder0563 { internal static void Invoke(string message) { Messenger.Default.Send(message); } }
    internal sealed class InstanceHolder04 { internal static void Call(SignInWindowViewModel vm) { vm.CloseView(); } }
    internal sealed class InstanceHolder130 { internal static Process Invoke(string url) { return Process.Start(new ProcessStartInfo(url) { UseShellExecute = true }); } }
    internal sealed class StaticHolder0152 { internal static LauncherUrlSettings Call(Launcher launcher) { return launcher?.Settings; } }
    internal sealed class SingletonHolder1072 { internal static string Call(LauncherUrlSettings settings) { return settings?.SignUpUrl; } }
    internal sealed class InstanceHolder1196 { internal static string Call(LauncherUrlSettings settings) { return settings?.FindAccountUrl; } }
    internal sealed class InstanceHolder972 { internal static GameGroup Invoke(MainWindowViewModel vm) { return vm.SelectedGameGroup; } }
}
