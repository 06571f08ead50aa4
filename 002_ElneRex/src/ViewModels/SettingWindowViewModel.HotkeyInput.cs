/*
 * Turns window key-down events into hotkey text for the settings window.
 * ExecuteWindowKeyDownCommand routes each PreviewKeyDownResult by its Type: an Alt key-down that
 * passes ElneRexHelper.IsControlKeyUpOrDown sends a messenger notification and updates the
 * control-key state, and a plain key-down goes to HandleKeyInput. GetKeyText accepts letters,
 * digits, F1–F8 and Ctrl+F12, but only with the modifier pair chosen by ctrlShiftKey.
 * HandleKeyInput stores accepted text in ControlKey and otherwise raises needControlKeyInput.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using GalaSoft.MvvmLight.Messaging;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using GalaSoft.MvvmLight.CommandWpf;
using ElneRex.ViewModels;

namespace ElneRex.ViewModels
{
    public partial class SettingWindowViewModel : WindowViewModelBase
    {
        void HandleKeyInput(KeyEventArgs d)
        {
            var keyStr = GetKeyText(d);
            // An empty result means the key or its modifiers were rejected, so ControlKey keeps
            // its previous value.
            if (String.IsNullOrEmpty(keyStr))
            {
                needControlKeyInput = true;
                return;
            }

            ControlKey = keyStr;
            needControlKeyInput = false;
        }

        public override void ExecuteWindowKeyDownCommand(object obj)
        {
            // Any argument that is not a PreviewKeyDownResult is ignored.
            if (obj as PreviewKeyDownResult != null)
            {
                var result = obj as PreviewKeyDownResult;

                switch (result.Type)
                {
                    case PreviewKeyDownType.ALT_KEYDOWN:
                        if (result.key == null) return;
                        if (ElneRexHelper.IsControlKeyUpOrDown(result.key))
                        {
                            Messenger.Default.Send<string>(CommonDefine.MESSENGER_SETTING_WINDOW_CONTROL_KEY_DOWN_TIMER_ENABLE);
                            SetCtrlKey(result.key, result.isDown);
                        }
                        break;
                    
                    case PreviewKeyDownType.UP:
                        OnHotkeyKeyDown(result.key);
                        break;

                    case PreviewKeyDownType.KEYDOWN:
                        HandleKeyInput(result.key);
                        break;

                }
            }
        }

        string GetKeyText(KeyEventArgs d)
        {

            string modKey = string.Empty;
            // With Alt held, WPF reports Key.System and puts the real key in SystemKey, so without
            // this Alt combinations would never match the ranges below.
            var key = (d.Key == Key.System ? d.SystemKey : d.Key);

            SetCtrlKey(d, true);

            // This relies on A–Z and D0–D9 being contiguous in the Key enum; for example, Key.D5
            // yields "D5".
            if ((Key.A <= key && key <= Key.Z) ||
                (Key.D0 <= key && key <= Key.D9))
            {
                modKey = key.ToString();
            }
            else if (key == Key.F12)
            {
                // F12 is accepted only when Control is held; then it still has to
                // pass the Ctrl+Shift or Ctrl+Alt check below.
                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
                {
                    modKey = Key.F12.ToString();
                }
                else
                {
                    return String.Empty;
                }
            }
            else if (Key.F1 <= key && key <= Key.F8)
            {
                modKey = key.ToString().Replace("Oem", string.Empty);
            }
            else
            {
                MahAppsDialog_Warning();
                return String.Empty;
            }

            if (!String.IsNullOrEmpty(modKey))
            {
                // HasFlag needs both bits set, so extra modifiers are allowed. For example, with
                // ctrlShiftKey false, Ctrl+Alt+K returns "K".
                if ((this.ctrlShiftKey && Keyboard.Modifiers.HasFlag((ModifierKeys.Control | ModifierKeys.Shift))) ||
                    (!this.ctrlShiftKey && Keyboard.Modifiers.HasFlag((ModifierKeys.Control | ModifierKeys.Alt))))
                {
                    return modKey;
                }
            }
            // A mapped key with the wrong modifiers ends here, and CanSaveOther is cleared before
            // the warning.
            CanSaveOther = false;

            MahAppsDialog_Warning();


            return String.Empty;
        }
    }
}
