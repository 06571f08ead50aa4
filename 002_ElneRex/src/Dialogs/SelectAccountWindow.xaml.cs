/*
 * Sets this window's and its sub-tab control's visual states once loaded, from its view model,
 * which is stored as the DataContext. SetParam supplies the sub-tab control's items. Leaving the
 * account list clears its selection.
 */
using System.Windows;
using Fenberia.Data;


namespace ElneRex.Dialogs
{
    /// <summary>
    ///     Interaction logic for SelectAccountWindow.xaml
    /// </summary>
    public partial class SelectAccountWindow : Window, IParams
    {
        public SelectAccountWindow()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // DataContext must already hold this view model type when Loaded fires, or this
            // dereferences null.
            VisualStateManager.GoToState(this, ViewModel.AccountType.ToString(), true);
            if (SubTabControl != null)
                VisualStateManager.GoToState(SubTabControl, SubTabControl.AllItems[ViewModel.RandomAccountType].Key.ToString(), true);
        }

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>The view model.</value>
        public ViewModels.SelectAccountWindowViewModel ViewModel
        {
            get { return DataContext as ViewModels.SelectAccountWindowViewModel; }
            set { DataContext = value; }
        }

        public void SetParam(object parameter)
        {
            if (SubTabControl != null)
            {
                // A parameter that isn't an IEnumerable sets ItemsSource to null.
                SubTabControl.ItemsSource = parameter as System.Collections.IEnumerable;
            }
        }

        private void IdsListView_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // The check avoids reassigning when nothing is selected.
            if (accountListView.SelectedItem != null)
            {
                accountListView.SelectedItem = null;
            }
        }
    }
}
