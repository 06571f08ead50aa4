namespace ElneRex.Dialogs
{
    using System.Windows;
    using Fenberia.Data;
    using ElneRex.ViewModels;

    /// <summary>
    /// TermsAgreementWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class TermsAgreementWindow : Window, IParams
    {
        /// <summary>
        /// Initializes a new instance of <see cref="TermsAgreementWindow"/> class.
        /// </summary>
        public TermsAgreementWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets <see cref="TermsAgreementWindowViewModel"/> instance.
        /// </summary>
        public TermsAgreementWindowViewModel ViewModel
        {
            get
            {
                // Direct cast, so a DataContext of another type throws InvalidCastException when
                // read.
                return (TermsAgreementWindowViewModel)this.DataContext;
            }

            set
            {
                this.DataContext = value;
            }
        }
        #region IParams
        /// <summary>
        /// Ignores the call when there is no view model or no parameter, so nothing is forwarded in
        /// those cases.
        /// </summary>
        public void SetParam(object parameter)
        {
            if (this.ViewModel == null || parameter == null)
            {
                return;
            }

            this.ViewModel.SetParam(parameter);
        }
        #endregion
    }
}
