/*
 * Backs a login confirmation dialog. It fills the button and message text from the localized
 * strings, and its two commands broadcast string messages on the default messenger, so any
 * registered listener can react to OK or cancel.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace ElneRex.ViewModels
{
    public class ConfirmLoginDialogViewModel : LauncherViewModelBase
    {
        string _message;
        string _okButtonText;

        public ConfirmLoginDialogViewModel()
        {
			// In design mode the commands are left null, and only the text is set so the designer
			// has something to preview.
			if (IsInDesignMode)
			{
				OKButtonText = LocalizationManager.Strings.confirmlogindialog_okbutton;
				Message = LocalizationManager.Strings.confirmlogindialog_messagetext;
			}
			else
			{
				// OK and cancel differ only by the string sent, so listeners must match its exact
				// text.
				OKCommand = new RelayCommand(() => Messenger.Default.Send<string>("COMMAND_CONFIRMLOGIN_OK"));
				CloseCommand = new RelayCommand(() => Messenger.Default.Send<string>("COMMAND_CONFIRMLOGIN_CANCEL"));

				OKButtonText = LocalizationManager.Strings.confirmlogindialog_okbutton;
				Message = LocalizationManager.Strings.confirmlogindialog_messagetext;
			}
        }

        public string OKButtonText
        {
            get
            {
                return _okButtonText;
            }
            set
            {
                Set(() => OKButtonText, ref _okButtonText, value);
            }
        }

        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                Set(() => Message, ref _message, value);
            }
        }

        public ICommand OKCommand { get; set; }

        public ICommand CloseCommand { get; set; }
    }
}
