// Stand-in for the MvvmDialogs library (not served): the open-file dialog over WPF's
// Microsoft.Win32.OpenFileDialog.
using System.Windows;
using MvvmDialogs.FrameworkDialogs.OpenFile;

namespace MvvmDialogs.FrameworkDialogs
{
    public interface IFrameworkDialogFactory
    {
        bool? ShowOpenFileDialog(Window owner, OpenFileDialogSettings settings);
    }

    public class DefaultFrameworkDialogFactory : IFrameworkDialogFactory
    {
        /// <summary>
        /// Shows the dialog; on OK the chosen file names are written back to settings.
        /// </summary>
        public bool? ShowOpenFileDialog(Window owner, OpenFileDialogSettings settings)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                Title = settings.Title ?? string.Empty,
                Filter = settings.Filter ?? string.Empty,
                InitialDirectory = settings.InitialDirectory ?? string.Empty,
                FileName = settings.FileName ?? string.Empty,
                Multiselect = settings.Multiselect
            };
            bool? result = owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();
            if (result == true)
            {
                settings.FileName = dialog.FileName;
                settings.FileNames = dialog.FileNames;
            }
            return result;
        }
    }
}

namespace MvvmDialogs.FrameworkDialogs.OpenFile
{
    public class OpenFileDialogSettings
    {
        public string Title { get; set; }
        public string Filter { get; set; }
        public string InitialDirectory { get; set; }
        public string FileName { get; set; }
        public string[] FileNames { get; set; }
        public bool Multiselect { get; set; }
    }
}
