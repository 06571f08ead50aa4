/*
 * Code-behind for a window whose DataContext is its view model. It passes the session id on to
 * that view model, and while loaded it closes itself when one specific string arrives through the
 * default MvvmLight Messenger.
 */
using System.Windows;
using System.Windows.Controls;
using ElneRex.ViewModels;

namespace ElneRex.Dialogs.SecondaryAuthentication {
    public partial class FidoWindow {
        private string sessionId;

        public FidoWindow() {
            this.InitializeComponent();
        }

        public FidoViewModel ViewModel {
            get => this.DataContext as FidoViewModel;
            set => this.DataContext = value;
        }

        public string SessionId {
            get => this.sessionId;
            set {
                this.sessionId = value;

                // Only a view model that is already attached receives the id, so set ViewModel
                // before SessionId.
                if (this.ViewModel != null) {
                    this.ViewModel.SessionId = value;
                }
            }
        }

        private void TalvaLinWindow_OnLoaded(object sender, RoutedEventArgs e) {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<string>(this, this.HandleExternalClosed);
        }

        private void TalvaLinWindow_OnUnloaded(object sender, RoutedEventArgs e) {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister<string>(this, this.HandleExternalClosed);
        }

        private void HandleExternalClosed(string s) {
            if (s == "closing-second-factor-auth") {
                // Close has to run on the window's UI thread, and Invoke moves it there when the
                // message is sent from another thread.
                this.Dispatcher.Invoke(() => { this.Close(); });
            }
        }
    }
}
