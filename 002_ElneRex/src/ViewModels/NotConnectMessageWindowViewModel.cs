using System.Collections.Generic;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;

namespace ElneRex.ViewModels
{
    /// <summary>
    /// View model of NotConnectMessageWindow: holds the sign-in values the window was opened with
    /// and closes the window from its OK button.
    /// </summary>
    public class NotConnectMessageWindowViewModel : WindowViewModelBase
    {
        public NotConnectMessageWindowViewModel()
        {
            OKCommand = new RelayCommand(ExecuteCancelCommand);
        }

        public ICommand OKCommand { get; set; }

        public IDictionary<string, string> Parameters { get; private set; }

        public override void SetParam(object parameter)
        {
            Parameters = parameter as IDictionary<string, string>;
        }
    }
}
