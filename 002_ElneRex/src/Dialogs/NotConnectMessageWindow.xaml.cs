/*
 * WPF dialog that takes parameters through IParams and passes them to its view model, which the
 * caller supplies through ViewModel.
 */
using Fenberia.Data;
using ElneRex.ViewModels;
using System.Windows;

namespace ElneRex.Dialogs
{
    /// <summary>
    /// NotConnectMessageWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class NotConnectMessageWindow : Window, IParams
    {
        public NotConnectMessageWindow()
        {
            InitializeComponent();
        }

        public NotConnectMessageWindowViewModel ViewModel
        {
            get => DataContext as NotConnectMessageWindowViewModel;
            set => DataContext = value;
        }

        /// <summary>
        /// ViewModel must be set first: a null DataContext gives a NullReferenceException, and
        /// another type gives an InvalidCastException.
        /// </summary>
        public void SetParam(object parameter)
        {
            ((NotConnectMessageWindowViewModel)DataContext).SetParam(parameter);
        }
    }
}
