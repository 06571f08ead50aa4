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
    internal sealed class SignInWindowStateWriter { internal static void Invoke(SignInWindowViewModel vm, WindowState value) { vm.SignInWindowState = value; } }
    internal sealed class ShowErrorMessageWriter { internal static void Invoke(SignInWindowViewModel vm, bool value) { vm.IsShowErrorMessage = value; } }
    internal sealed class HasPasswordWriter { internal static void Invoke(SignInWindowViewModel vm, bool value) { vm.HasPassword = value; } }
    internal sealed class SignInBusyReader { internal static bool Invoke(SignInWindowViewModel vm) { return vm.IsBusy; } }
    internal sealed class LoginNameReader { internal static string Invoke(SignInWindowViewModel vm) { return vm.LoginName; } }
    internal sealed class HasPasswordReader { internal static bool Invoke(SignInWindowViewModel vm) { return vm.HasPassword; } }
    internal sealed class NavigateErrorUrlReader { internal static string Invoke(SignInWindowViewModel vm) { return vm.NavigateErrorUrl; } }
    internal sealed class SignInLauncherReader { internal static Launcher Invoke(SignInWindowViewModel vm) { return vm.Launcher; } }
    internal sealed class SendStringMessageCaller { internal static void Invoke(string message) { Messenger.Default.Send(message); } }
    internal sealed class CloseSignInViewCaller { internal static void Call(SignInWindowViewModel vm) { vm.CloseView(); } }
    internal sealed class OpenUrlInShellCaller { internal static Process Invoke(string url) { return Process.Start(new ProcessStartInfo(url) { UseShellExecute = true }); } }
    internal sealed class LauncherUrlSettingsReader { internal static LauncherUrlSettings Call(Launcher launcher) { return launcher?.Settings; } }
    internal sealed class SignUpUrlReader { internal static string Call(LauncherUrlSettings settings) { return settings?.SignUpUrl; } }
    internal sealed class FindAccountUrlReader { internal static string Call(LauncherUrlSettings settings) { return settings?.FindAccountUrl; } }
    internal sealed class MainWindowSelectedGroupReader { internal static GameGroup Invoke(MainWindowViewModel vm) { return vm.SelectedGameGroup; } }
}
