/*
 * The updater's dialog window. It loads its icon from an embedded pack resource and only logs a
 * failure, so construction still reaches InitializeComponent. It centres itself on the primary
 * screen once loaded, can be dragged with the left mouse button, and swallows Alt+F4 so that
 * shortcut does not close it.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Fenberia.Controls.Util;
using Fenberia.Infrastructure;
using AldeNo;
using SelfUpdater.ViewModel;

namespace SelfUpdater
{
    /// <summary>
    /// Interaction logic for SelfUpdaterDialog.xaml
    /// </summary>
    public partial class SelfUpdaterDialog : Window
    {
        public SelfUpdaterDialog()
        {
            //set icon
            try
            {
                var dialogIcon = new Uri("pack://application:,,,/Assets/CysaNo2.ico", UriKind.RelativeOrAbsolute);
                this.Icon = BitmapFrame.Create(dialogIcon);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // AppInsights
            AppInsights.TrackPageView("SelfUpdaterDialog");
            // find the resolution of your screens and set the top and left accrdingly 
            this.Left = (SystemParameters.PrimaryScreenWidth - this.ActualWidth) / 2;
            // This runs on Loaded because ActualWidth and ActualHeight are only known after
            // layout. For example, a 1920-wide screen and a 600-wide window give Left = 660.
            this.Top = (SystemParameters.PrimaryScreenHeight - this.ActualHeight) / 2;

        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        void MainWindow_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.IsAltF4Pressed())
            {
                // Marking the key event handled stops Alt+F4 from closing the window.
                e.Handled = true;
            }
        }
    }
}
