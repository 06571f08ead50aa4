/*
 * Adapts a WPF window of type T to the MvvmDialogs IWindow interface, passing DataContext,
 * DialogResult and Owner through to the wrapped window. Modal display is bracketed by calls that
 * turn the owner off and back on through IsDialogWindowMessage. The window is centred on its owner
 * when it has one, and on the screen otherwise.
 */
using MvvmDialogs;
using ElneRex.Dialogs;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;

namespace ElneRex.DialogLocators
{
  public class DialogWrapper<T> : IWindow where T : DialogWindowBase, new()
  {
    private readonly T _wrappedWindow;

    public DialogWrapper() {
      this._wrappedWindow = new T();
    }

    object IWindow.DataContext {
      get { return this._wrappedWindow.DataContext; }
      set { this._wrappedWindow.DataContext = value; }
    }

    bool? IWindow.DialogResult {
      get { return this._wrappedWindow.DialogResult; }
      set { this._wrappedWindow.DialogResult = value; }
    }

    System.Windows.Controls.ContentControl IWindow.Owner {
      get { return this._wrappedWindow.Owner; }
      // The cast throws InvalidCastException if the control passed in is not a Window.
      set { this._wrappedWindow.Owner = (Window)value; }
    }

    bool? IWindow.ShowDialog() {
      try {
        DisableOwner();

        this._wrappedWindow.WindowStartupLocation = this._wrappedWindow.Owner != null
          ? System.Windows.WindowStartupLocation.CenterOwner
          : System.Windows.WindowStartupLocation.CenterScreen;

        return this._wrappedWindow.ShowDialog();
      } finally {
        EnableOwner();
      }
    }

    private void EnableOwner() {
      if (this._wrappedWindow.Owner != null) {
        IsDialogWindowMessage.Enable(this._wrappedWindow.Owner, true);
      }
    }

    private void DisableOwner() {
      if (this._wrappedWindow.Owner != null) {
        IsDialogWindowMessage.Enable(this._wrappedWindow.Owner, false);
      }
    }

    /// <summary>
    /// Non-modal Show skips the owner toggling and the placement that ShowDialog applies.
    /// </summary>
    void IWindow.Show() {
      this._wrappedWindow.Show();
    }
  }
}
