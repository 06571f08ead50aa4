namespace ElneRex.Dialogs
{
    /// <summary>
    ///     Interaction logic for ProfileView.xaml
    /// </summary>
    public partial class ProfileView
    {
        public ProfileView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>The view model.</value>
        public ViewModels.ProfileViewViewModel ViewModel
        {
            // Returns null when the DataContext is unset or holds another type, so callers must
            // check before use.
            get { return DataContext as ViewModels.ProfileViewViewModel; }
            set { DataContext = value; }
        }
    }
}
