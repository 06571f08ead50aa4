/*
 * Code-behind for the sign-in window, tied to a SignInWindowViewModel taken from DataContext. It
 * loads a skin resource dictionary and sets the window up, then hands load, unload and
 * password-change events to view-model commands. While the window is loaded it listens on the
 * MvvmLight messenger for plain strings, which move focus, clear the password or close the
 * language list. Focus and selection changes are queued on the dispatcher. The password box's key
 * and focus handlers start storyboards from the window's resources.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Fenberia.Controls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using ElneRex.ViewModels;
using AldeNo;
using ElneRex.Helpers;

namespace ElneRex.Views
{
    /// <summary>
    /// Interaction logic for SignInWindow.xaml
    /// </summary>
    public partial class SignInWindow : Window, IViewOfViewModel
    {
        public SignInWindow()
        {
            try
            {
                // Resources is replaced before InitializeComponent runs. If loading throws, the
                // error is logged and construction carries on.
                Uri resourceLocater = new Uri("/CysaNo;component/Skins/ComboBoxStyle.xaml", System.UriKind.Relative);
                Resources = (ResourceDictionary) Application.LoadComponent(resourceLocater);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }

            InitializeComponent();

            // ViewModel reads DataContext, so this needs the XAML to have set a
            // SignInWindowViewModel as DataContext during InitializeComponent.
            ViewModel.View = this;
            Title = "Sign In";

            // In the designer the constructor stops here, so resize mode and logo visibility keep
            // their XAML values.
            if (ViewModelBase.IsInDesignModeStatic) return;

            // Set window style
            ResizeMode = ResizeMode.NoResize;
            logoImage.Visibility = Visibility.Visible;
        }

        public SignInWindowViewModel ViewModel
        {
            get { return DataContext as SignInWindowViewModel; }
        }

        private void SignInWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Debug.WriteLine("SignInWindow_Loaded");
            Logger.Instance.Info("[Pin] SignInWindow_Loaded");

            // ActualHeight and ActualWidth are known only after layout, which is why centring
            // happens on load. For example, a screen 1080 high and a window 400 high give Top =
            // 340.
            Top = (System.Windows.SystemParameters.PrimaryScreenHeight - this.ActualHeight) / 2;
            Left = (System.Windows.SystemParameters.PrimaryScreenWidth - this.ActualWidth) / 2;
            // Registering before LoadedCommand runs lets messages sent during loading reach
            // UpdateStatusMessage. The unloaded handler removes the registration.
            Messenger.Default.Register<string>(this, UpdateStatusMessage);
            ViewModel.LoadedCommand.Execute(null);

            bool res = VisualStateManager.GoToElementState(contentGrid, ViewModel.SocialLoginVisualState, false);
        }
        
        private void SignInWindow_Activated(object sender, EventArgs e)
        {
            Logger.Instance.Info("[Pin] SignInWindow_Activated");

            // Passing true makes TryToSetActiveInputBox skip the Focus call, so only the chosen
            // box's text is selected.
            SetActiveInputBox(true);
        }

        private void UpdateStatusMessage(string message)
        {
            // Only these four strings have any effect; other messages are ignored. FocusUserId
            // acts only while the user id box is empty.
            if (message == "FocusUserId")
            {
                if (String.IsNullOrEmpty(userIdTextBox.Text))
                {
                    TryToSetActiveInputBox(userIdTextBox);
                }
            }
            else if (message == "FocusPassword")
            {
                TryToSetActiveInputBox(userPasswordBox);
            }
            else if (message == "ResetPassword")
            {
                ResetPasswordInput();
            }
            else if (message == "CloseLanguageList")
            {
                CloseDropDown(languageComboBox);
            }
        }

        private void SignInWindow_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void TryToSetActiveInputBox(UIElement element, bool forceSetting = false)
        {
            if (element == null)
            {
                return;
            }

            // The work is queued at Input priority, so it runs after the current event has
            // finished. Any element that is not a PlaceHolderTextBox is cast to PasswordBox.
            Dispatcher.BeginInvoke((Action) delegate
            {
                if (forceSetting == false)
                {
                    bool res = element.Focus();
                }

                PlaceHolderTextBox textBox = element as PlaceHolderTextBox;
                if (textBox != null)
                {
                    textBox.SelectAll();
                    return;
                }

                ((PasswordBox) element).SelectAll();
            }, DispatcherPriority.Input);
        }

        private void SignInWindow_OnUnloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister<string>(this, UpdateStatusMessage);
            ViewModel.UnloadedCommand.Execute(null);
        }

        private void UserPasswordBox_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            // The command gets only whether the box holds any characters, never the password. It
            // is skipped when the command is null.
            ViewModel.PasswordChangedCommand?.Execute(userPasswordBox.Password.Length > 0);
        }

        private void UserPasswordBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }

            // Only Return gets this far. Marking the event handled stops it routing any further.
            FireSignInEvent(e.IsRepeat);
            e.Handled = true;
        }

        private void FireSignInEvent(bool isRepeat)
        {
            Storyboard sb;
            // A key held down (auto-repeat) plays PinAnimation and a single press plays
            // PinAnimationOnce. If the resource is missing, nothing plays.
            if (isRepeat == true)
            {
                sb = this.Resources["PinAnimation"] as Storyboard;
                if (sb == null)
                {
                    return;
                }

                sb.Begin();
                return;
            }

            sb = this.Resources["PinAnimationOnce"] as Storyboard;
            if (sb == null)
            {
                return;
            }

            sb.Begin();
        }

        private void UserIdTextBox_OnGotFocus(object sender, RoutedEventArgs e)
        {
            TryToSetActiveInputBox(userIdTextBox);
        }

        private void UserPasswordBox_OnGotFocus(object sender, RoutedEventArgs e)
        {
            TryToSetActiveInputBox(userPasswordBox);

            // The one-shot storyboard plays when GetKeyState for code 0x14 returns a value whose
            // low 16 bits are not all zero.
            if (((NativeMethods.GetKeyState((int) 0x14) & 0xFFFF) > 0))
            {
                FireSignInEvent(false);
            }
        }

        private void UserPasswordBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // The same key-state check as on focus, applied when the box loses focus.
            if (((NativeMethods.GetKeyState((int) 0x14) & 0xFFFF) > 0))
            {
                FireSignInEvent(false);
            }
        }

        private void SetActiveInputBox(bool forceSetting = false)
        {
            // An empty user id sends focus to the user id box; otherwise it goes to the password
            // box.
            if (String.IsNullOrEmpty(userIdTextBox.Text))
            {
                this.TryToSetActiveInputBox(userIdTextBox, forceSetting);
            }
            else
            {
                this.TryToSetActiveInputBox(userPasswordBox, forceSetting);
            }
        }

        private void ResetPasswordInput()
        {
            // Deferred at Input priority, the same as the focus changes.
            Dispatcher.BeginInvoke(new Action(ClearPassword), DispatcherPriority.Input);
        }

        private void CloseDropDown(ComboBox comboBox)
        {
            if (comboBox == null)
            {
                return;
            }

            comboBox.IsDropDownOpen = false;
        }

        /// <summary>
        /// The explicit interface implementation lets the view model close the window through
        /// IViewOfViewModel.
        /// </summary>
        void IViewOfViewModel.Close()
        {
            Close();
        }

        private void ClearPassword()
        {
            // After clearing, focus moves to the user id box only when it is empty.
            userPasswordBox.Clear();
            if (String.IsNullOrEmpty(userIdTextBox.Text))
            {
                TryToSetActiveInputBox(userIdTextBox);
            }
        }
    }
}
