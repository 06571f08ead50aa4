// Stand-in for the MvvmDialogs library (not served): a small dialog service over WPF windows.
// The dialog type comes from the type locator, its window from the dialog factory; the window is
// owned by the open window whose DataContext is the owner view model (else the main window) and
// closes when the view model sets DialogResult.
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Fenberia.Controls;
using MvvmDialogs.DialogFactories;
using MvvmDialogs.DialogTypeLocators;
using MvvmDialogs.FrameworkDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;

namespace MvvmDialogs
{
    public class DialogService : IDialogService
    {
        private readonly IDialogFactory dialogFactory;
        private readonly IDialogTypeLocator dialogTypeLocator;
        private readonly IFrameworkDialogFactory frameworkDialogFactory;

        public DialogService(IDialogFactory dialogFactory, IDialogTypeLocator dialogTypeLocator, IFrameworkDialogFactory frameworkDialogFactory = null)
        {
            this.dialogFactory = dialogFactory ?? throw new ArgumentNullException(nameof(dialogFactory));
            this.dialogTypeLocator = dialogTypeLocator ?? throw new ArgumentNullException(nameof(dialogTypeLocator));
            this.frameworkDialogFactory = frameworkDialogFactory ?? new DefaultFrameworkDialogFactory();
        }

        public bool? ShowDialog(INotifyPropertyChanged ownerViewModel, IModalDialogViewModel viewModel)
        {
            if (viewModel == null)
                throw new ArgumentNullException(nameof(viewModel));

            IWindow dialog = dialogFactory.Create(dialogTypeLocator.Locate(viewModel));
            dialog.Owner = FindOwnerWindow(ownerViewModel);
            dialog.DataContext = viewModel;

            PropertyChangedEventHandler closeOnResult = (s, e) =>
            {
                if (e.PropertyName == nameof(IModalDialogViewModel.DialogResult) && viewModel.DialogResult != null && dialog.DialogResult != viewModel.DialogResult)
                    dialog.DialogResult = viewModel.DialogResult;
            };
            viewModel.PropertyChanged += closeOnResult;
            try
            {
                return dialog.ShowDialog();
            }
            finally
            {
                viewModel.PropertyChanged -= closeOnResult;
            }
        }

        public Task<ConfirmWindowResult> ShowMessageAsync(string title, string message)
        {
            Window owner = FindOwnerWindow(null);
            MessageBoxResult result = owner != null
                ? MessageBox.Show(owner, message ?? string.Empty, title ?? string.Empty, MessageBoxButton.OKCancel)
                : MessageBox.Show(message ?? string.Empty, title ?? string.Empty, MessageBoxButton.OKCancel);
            return Task.FromResult(result == MessageBoxResult.OK ? ConfirmWindowResult.Ok : ConfirmWindowResult.Cancel);
        }

        public bool? ShowOpenFileDialog(INotifyPropertyChanged ownerViewModel, OpenFileDialogSettings settings)
        {
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));
            return frameworkDialogFactory.ShowOpenFileDialog(FindOwnerWindow(ownerViewModel), settings);
        }

        private static Window FindOwnerWindow(INotifyPropertyChanged ownerViewModel)
        {
            Application app = Application.Current;
            if (app == null)
                return null;
            Window owner = ownerViewModel == null ? null
                : app.Windows.OfType<Window>().FirstOrDefault(w => w.IsVisible && ReferenceEquals(w.DataContext, ownerViewModel));
            return owner ?? (app.MainWindow != null && app.MainWindow.IsVisible ? app.MainWindow : null);
        }
    }
}
