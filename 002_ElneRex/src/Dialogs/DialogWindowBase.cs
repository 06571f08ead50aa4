/*
 * Base window for the dialogs. The constructor wires five window events to virtual handlers that
 * subclasses may override, and unloading detaches all five. Releasing Escape runs CancelCommand on
 * the DataContext when it is a CommonDialogViewModelBase. Once content has rendered, an owned
 * dialog picks screen or owner centering from ProcessUtil.IsFullScreen.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ElneRex.Dialogs
{
    public class DialogWindowBase : Window
    {
        public DialogWindowBase()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            PreviewKeyUp += OnPreviewKeyUp;
            Activated += OnActivated;
            ContentRendered += OnContentRendered;
        }

        protected virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // An override that skips calling base leaves all five handlers attached after unload.
            Loaded -= OnLoaded;
            Unloaded -= OnUnloaded;
            PreviewKeyUp -= OnPreviewKeyUp;
            Activated -= OnActivated;
            ContentRendered -= OnContentRendered;
        }

        protected virtual void OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Only Escape is handled; other keys pass through untouched.
            if (e.Key == Key.Escape)
            {
                var vm = DataContext as ViewModels.CommonDialogViewModelBase;
                // Without a view model of that type, Escape does nothing.
                if (vm == null)
                    return;
                vm.CancelCommand.Execute(null);
            }
        }

        protected virtual void OnActivated(object sender, System.EventArgs e)
        {
        }

        protected virtual void OnContentRendered(object sender, System.EventArgs e)
        {
            
            if (Owner != null)
                WindowStartupLocation = Utility.ProcessUtil.IsFullScreen() ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner;
        }
    }
}
