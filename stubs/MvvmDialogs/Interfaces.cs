// Stand-in for the MvvmDialogs library (not served): the interfaces the launcher uses.
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Controls;
using Fenberia.Controls;
using MvvmDialogs.FrameworkDialogs.OpenFile;

namespace MvvmDialogs
{
    /// <summary>
    /// A view model shown as a modal dialog; setting DialogResult to true or false closes it.
    /// </summary>
    public interface IModalDialogViewModel : INotifyPropertyChanged
    {
        bool? DialogResult { get; }
    }

    /// <summary>
    /// The window a dialog is shown in.
    /// </summary>
    public interface IWindow
    {
        object DataContext { get; set; }
        bool? DialogResult { get; set; }
        ContentControl Owner { get; set; }
        bool? ShowDialog();
        void Show();
    }

    public interface IDialogService
    {
        /// <summary>
        /// Shows the dialog of viewModel, owned by the window of ownerViewModel, until it closes.
        /// </summary>
        bool? ShowDialog(INotifyPropertyChanged ownerViewModel, IModalDialogViewModel viewModel);

        /// <summary>
        /// Message box with OK and Cancel: Ok or Cancel.
        /// </summary>
        Task<ConfirmWindowResult> ShowMessageAsync(string title, string message);

        bool? ShowOpenFileDialog(INotifyPropertyChanged ownerViewModel, OpenFileDialogSettings settings);
    }
}

namespace MvvmDialogs.DialogFactories
{
    public interface IDialogFactory
    {
        IWindow Create(Type dialogType);
    }
}

namespace MvvmDialogs.DialogTypeLocators
{
    public interface IDialogTypeLocator
    {
        Type Locate(INotifyPropertyChanged viewModel);
    }
}
