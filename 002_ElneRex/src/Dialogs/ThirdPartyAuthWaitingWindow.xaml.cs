/*
 * Waiting window for a third-party sign-in whose DataContext is a
 * ThirdPartyAuthWaitingWindowViewModel. It closes when the default MvvmLight messenger delivers
 * CLOSE_WINDOW_MESSAGE, running Close through the Dispatcher. SetParam passes its argument on to
 * the view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Fenberia.Data;
using System.Windows.Forms;
using ElneRex.ViewModels;

namespace ElneRex.Dialogs
{
    /// <summary>
    /// ThirdPartyAuthWaitingWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ThirdPartyAuthWaitingWindow : Window, IParams
    {
        #region Member Varialbe
        public ThirdPartyAuthWaitingWindow()
        {
            InitializeComponent();
            // The view model asks for the close from a pool thread once it has sent its result.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<string>(this, m => { if (m == ElneRex.Messaging.WindowMessageTypes.CLOSE_WINDOW_MESSAGE) Dispatcher.BeginInvoke(new System.Action(Close)); });
            // Unregistering once closed stops later close messages from reaching this closed
            // window.
            Closed += (s, e) => GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister<string>(this);
        }

        #endregion

        public ThirdPartyAuthWaitingWindowViewModel ViewModel
        {
            // Returns null when the DataContext is unset or of another type.
            get { return DataContext as ThirdPartyAuthWaitingWindowViewModel; }
            set { DataContext = value; }
        }


        public void SetParam(object parameter)
        {
            // The call is skipped when either is null, but a DataContext of another type makes the
            // cast throw.
            if (this.DataContext == null || parameter == null)
                return;

            ((ThirdPartyAuthWaitingWindowViewModel)this.DataContext).SetParam(parameter);
        }
    }
}
