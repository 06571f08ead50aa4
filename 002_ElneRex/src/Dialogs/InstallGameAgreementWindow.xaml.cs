using ElneRex.ViewModels;
using System.Windows;
using System.Windows.Controls;
using GameUpdateService;
using Fenberia.Infrastructure;
using AldeNo;

namespace ElneRex.Dialogs
{
    /// <summary>
    /// InstallGameAgreementWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class InstallGameAgreementWindow : Window
    {
        public InstallGameAgreementWindow()
        {
            // InitializeComponent must run first, so named elements such as AgreeButton exist
            // before anything touches them.
            InitializeComponent();
            ViewModel = new InstallGameAgreementViewModel();
        }

        /// <summary>Agreeing closes the dialog with a true result; declining or closing gives false.</summary>
        private void OnAccepted(object sender, RoutedEventArgs e) => DialogResult = true;

        /// <summary>
        /// The view model lives only in DataContext, so bindings and this property always see the
        /// same instance.
        /// </summary>
        public InstallGameAgreementViewModel ViewModel
        {
            get => DataContext as InstallGameAgreementViewModel;
            set => DataContext = value;
        }
    }
}
