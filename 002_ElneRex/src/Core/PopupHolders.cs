using System;
using System.Threading.Tasks;
using System.Windows;
using Fenberia.Controls;
using ElneRex.Helpers;

namespace Core
{
    /// <summary>
    /// Proxies of PopupHelper's alert, confirm and dialog calls.
    /// </summary>
    internal sealed class OpenAlertWindowCaller
    {
        internal static Task<ConfirmWindowResult> Invoke(string message, string okButtonText, string hyperlinkText, string hyperlinkUri)
        {
            return PopupHelper.OpenAlertWindowAsync(message, okButtonText, hyperlinkText, hyperlinkUri);
        }
    }

    internal sealed class OpenConfirmWindowCaller
    {
        internal static Task<ConfirmWindowResult> Invoke(string message, string ok, string cancel, bool isNotAskAnymore, bool allowDonAskAnymore, bool isCountdown)
        {
            return PopupHelper.OpenConfirmWindowAsync(message, ok, cancel, isNotAskAnymore, allowDonAskAnymore, isCountdown);
        }
    }

    internal sealed class OpenDialogOnMainCaller
    {
        internal static Task<bool?> Invoke(Type type, object parameter, FrameworkElement windowDialog)
        {
            return PopupHelper.OpenDialogOnMainAsync(type, parameter, windowDialog);
        }
    }
}
