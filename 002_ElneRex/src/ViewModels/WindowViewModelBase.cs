/*
 * Base for window view models. Both the Cancel command and an Escape key press send
 * WinViewType.WindowCollapse through the messenger, and SetParam is an empty hook for subclasses.
 * OnLoadedAsync adapts the synchronous OnLoaded to the Task-returning form that the dialog helper
 * calls.
 */
using Fenberia.Data;
using JetBrains.Annotations;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using ElneRex.Messaging;
using System.Windows.Input;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Threading;

namespace ElneRex.ViewModels
{
    public abstract class WindowViewModelBase : LauncherViewModelBase, IParams
    {
        /*
         * Public
         */

        public WindowViewModelBase()
        {
            WindowKeyDownCommand = new RelayCommand<object>(ExecuteWindowKeyDownCommand);
            CancelCommand = new RelayCommand(ExecuteCancelCommand);
        }
        
        public ICommand WindowKeyDownCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public virtual void ExecuteCancelCommand()
        {
            MessengerInstance.Send(WinViewType.WindowCollapse);
        }

        public virtual void ExecuteWindowKeyDownCommand(object obj)
        {
            System.Windows.Input.KeyEventArgs e = obj as System.Windows.Input.KeyEventArgs;

            // Any parameter that is not a KeyEventArgs, including null, is ignored.
            if (e == null)
            { return; }

            if (e.Key == Key.Escape)
            {
                Messenger.Default.Send(WinViewType.WindowCollapse);
                // Leaving Handled false lets the Escape key event keep routing to other handlers
                // after the collapse message has been sent.
                e.Handled = false;
            }
        }

        public virtual void SetParam(object parameter)
        {
        }

        /// <summary>What PopupHelper.OpenDialogOnMainAsync hands the dialog whose DataContext this is.</summary>
        public object Parameter { get; set; }

        /// <summary>Run by PopupHelper.OpenDialogOnMainAsync once the dialog has loaded.</summary>
        public Task OnLoadedAsync()
        {
            OnLoaded();
            // OnLoaded has already run by the time the completed Task is returned.
            return Task.CompletedTask;
        }
    }
}
