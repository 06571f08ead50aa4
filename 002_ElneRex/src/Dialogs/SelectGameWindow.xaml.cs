using System.Windows;
using System.Windows.Controls;
using Fenberia.Data.Models;

namespace ElneRex.Dialogs
{
    /// <summary>
    ///     Interaction logic for SelectGameWindow.xaml
    /// </summary>
    public partial class SelectGameWindow
    {
        public SelectGameWindow()
        {
            InitializeComponent();
        }

        public string SelectedGameId
        {
            // Yields an empty string, never null, when the list is missing or nothing is selected;
            // a selected item that is not a game entry (CommonData) throws on the cast.
            get { return ListRooms?.SelectedItem == null ? string.Empty : ((CommonData) ListRooms.SelectedItem).Sn; }
        }

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>The view model.</value>
        public ViewModels.SelectGameWindowViewModel ViewModel
        {
            // Returns null unless the DataContext is a SelectGameWindowViewModel.
            get { return DataContext as ViewModels.SelectGameWindowViewModel; }
            set { DataContext = value; }
        }
    }
}
