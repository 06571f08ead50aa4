using Fenberia.Infrastructure;
using Microsoft.Win32;
using ElneRex.ViewModels;
using AldeNo;
using System.Windows;

namespace ElneRex.Dialogs
{
    /// <summary>
    /// GameInstallOptionWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class GameInstallOptionWindow : Window
    {
        public GameInstallOptionWindow()
        {
            InitializeComponent();
            ViewModel = new GameInstallOptionViewModel();
        }

        /// <summary>Installing closes the dialog with a true result; cancelling gives false.</summary>
        private void OnAccepted(object sender, RoutedEventArgs e) => DialogResult = true;

        public GameInstallOptionViewModel ViewModel
        {
            // Reads through DataContext, so it returns whatever was last assigned, including a
            // DataContext set in XAML or inherited from a parent.
            get => DataContext as GameInstallOptionViewModel;
            set => DataContext = value;
        }
    }
}
