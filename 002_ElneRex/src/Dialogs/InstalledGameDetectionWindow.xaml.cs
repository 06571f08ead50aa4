/*
 * Code-behind for a WPF dialog whose constructor only loads its markup and creates no view model,
 * so the caller must assign ViewModel before bindings show data.
 */
using ElneRex.ViewModels;
using System.Windows;
using System.Windows.Controls;
using GameInfoService;

namespace ElneRex.Dialogs
{
    /// <summary>
    /// InstalledGameDetectionWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class InstalledGameDetectionWindow : Window
    {
        /// <summary>
        /// 생성자
        /// </summary>
        public InstalledGameDetectionWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ViewModel
        /// </summary>
        public InstalledGameDetectionWindowViewModel ViewModel
        {
            // Returns null when DataContext is unset or holds another type.
            get => DataContext as InstalledGameDetectionWindowViewModel;
            set => DataContext = value;
        }
    }
}
