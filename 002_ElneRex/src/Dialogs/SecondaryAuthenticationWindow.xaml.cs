/*
 * Drives the secondary authentication dialog around a view model held in DataContext. When the
 * view model raises its resend event, a localized message box owned by this window is shown. While
 * the window is loaded, a "RestartAuthenticationCountDown" string from the default messenger
 * brings the window to the front. SessionId is stored here and copied into the view model when one
 * is set.
 */
namespace ElneRex.Dialogs
{
    using System;
    using System.Windows;
    using System.Windows.Threading;
    using GalaSoft.MvvmLight.Messaging;
    using ElneRex.ViewModels;

    /// <summary>
    /// SecondaryAuthenticationWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SecondaryAuthenticationWindow : Window
    {
        private string sessionId;

        /// <summary>
        /// Initializes a new instance of <see cref="SecondaryAuthenticationWindow"/> class.
        /// </summary>
        public SecondaryAuthenticationWindow()
        {
            this.InitializeComponent();
            // This needs InitializeComponent to have set a SecondaryAuthenticationViewModel as
            // DataContext; with none, ViewModel is null and this subscription throws.
            this.ViewModel.AuthenticationRequestResent += this.ViewModel_AuthenticationRequestResent;
        }

        private void ViewModel_AuthenticationRequestResent(object sender, EventArgs e)
        {
            string message = LocalizationManager.Strings.Resent;
            MessageBox.Show(this, message);
        }

        /// <summary>
        /// Gets or sets <see cref="SecondaryAuthenticationViewModel"/> instance.
        /// </summary>
        public SecondaryAuthenticationViewModel ViewModel
        {
            get
            {
                return (SecondaryAuthenticationViewModel)this.DataContext;
            }

            set
            {
                this.DataContext = value;
            }
        }

        public string SessionId
        {
            get { return this.sessionId; }
            set 
            {
                this.sessionId = value;
                // A value set while no view model is assigned stays only in the window, and
                // assigning ViewModel later does not copy it across.
                if(null != this.ViewModel)
                {
                    this.ViewModel.SessionId = this.sessionId;
                }
            }
        }

        private void SecondaryAuthenticationWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Registration lasts from Loaded until Unloaded, so messages sent outside that span
            // are not received.
            Messenger.Default.Register<string>(this, this.OnMessageReceived);
        }

        private void SecondaryAuthenticationWindow_OnUnloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister<string>(this, this.OnMessageReceived);
        }

        private void OnMessageReceived(string message)
        {
            if (message == "RestartAuthenticationCountDown")
            {
                // Activation is queued on the window's dispatcher at Render priority, so this
                // handler returns at once whichever thread sent the message.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Activate();
                }), DispatcherPriority.Render);
            }
        }
    }
}
