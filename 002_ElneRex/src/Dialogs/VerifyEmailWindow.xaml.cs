/*
 * Handles this window's own chrome: the minimize and close buttons, and moving the window by
 * dragging its top view.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ElneRex.Dialogs
{
    /// <summary>
    /// Interaction logic for VerifyEmailWindow.xaml
    /// </summary>
    public partial class VerifyEmailWindow : Window
    {
        public VerifyEmailWindow()
        {
            InitializeComponent();
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void TopView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left mouse button to be down, which holds here because it is
            // called from the MouseLeftButtonDown handler.
            DragMove();
        }
    }
}
