using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace ElneRex.DialogLocators
{
    /// <summary>
    /// Tells that a window is disabled behind a dialog or enabled again once the dialog closed.
    /// </summary>
    public class IsDialogWindowMessage : MessageBase
    {
        public IsDialogWindowMessage(Window window, bool isEnabled) : base(window)
        {
            IsEnabled = isEnabled;
        }

        public bool IsEnabled { get; }

        /// <summary>
        /// Enables or disables the window and sends the message through the default messenger.
        /// </summary>
        public static void Enable(Window window, bool isEnabled)
        {
            window.IsEnabled = isEnabled;
            Messenger.Default.Send(new IsDialogWindowMessage(window, isEnabled));
        }
    }
}
