namespace ElneRex.Dialogs
{
    using System.Windows;
    using System.Windows.Controls;

    using Fenberia.Data;
    using GalaSoft.MvvmLight.Messaging;

    /// <summary>
    /// SelectLoginIdDialog.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SelectLoginIdDialog : Window, IParams
    {
        public SelectLoginIdDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>The view model.</value>
        public ViewModels.SelectLoginIdDialogViewModel ViewModel
        {
            get => this.DataContext as ViewModels.SelectLoginIdDialogViewModel;
            set => this.DataContext = value;
        }

        /// <summary>
        /// The parameter is forwarded to the view model. It is ignored if no view model has been
        /// assigned yet.
        /// </summary>
        public void SetParam(object parameter)
        {
            this.ViewModel?.SetParam(parameter);
        }

        /// <summary>
        /// Ids the list view on lost focus.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void SelectLoginIdDialog_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The view model asks for the close through the messenger (Constants.CLOSING_WINDOW).
            Messenger.Default.Register<string>(this, m => { if (m == ViewModels.Constants.CLOSING_WINDOW) this.Close(); });
            this.Closed += (o, args) => Messenger.Default.Unregister<string>(this);
            this.ViewModel?.LoadedCommand?.Execute(null);
        }

        private void IdsListView_OnPreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.ViewModel?.PreviewMouseLeftDownCommand?.Execute(null);
        }

        private void IdsListView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.ViewModel?.SelectionChangedCommand?.Execute(null);
        }

        private void IdsListView_OnLostFocus(object sender, RoutedEventArgs e)
        {
            this.IdsListView?.UnselectAll();
        }
    }
}
