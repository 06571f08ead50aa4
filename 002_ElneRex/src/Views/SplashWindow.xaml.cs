using System.Windows;
using Fenberia.Data;

namespace ElneRex.Views
{
    /// <summary>
    /// Interaction logic for SplashWindow.xaml: shown while the launcher starts, closed when the
    /// first view (sign-in or main window) opens.
    /// </summary>
    public partial class SplashWindow : Window
    {
        public SplashWindow()
        {
            InitializeComponent();
        }

        public SplashWindow(ServiceRegion region) : this()
        {
            Region = region;
        }

        /// <summary>
        /// The service region the launcher starts in.
        /// </summary>
        public ServiceRegion Region { get; }
    }
}
