/*
 * Shows an error dialog. Its Message and Desc string dependency properties are pushed into the
 * named XAML controls by static change callbacks, which forward the new value to an instance
 * method. The OK button and the Escape key both close the window, and holding the left mouse
 * button on the top view drags it.
 */
using System.Windows;
using System.Windows.Input;

namespace ElneRex.Dialogs
{
    /// <summary>
    /// Interaction logic for UnhandledExceptionWindow.xaml
    /// </summary>
    public partial class UnhandledExceptionWindow : Window
    {
        public UnhandledExceptionWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The default is an empty string, and WPF runs the change callback only when the value
        /// really changes, so setting an empty Message on a new window leaves the text block as the
        /// XAML declares it.
        /// </summary>
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(
            "Message",
            typeof(string),
            typeof(UnhandledExceptionWindow),
            new PropertyMetadata("", new PropertyChangedCallback(OnMessagePropertyChanged)));

        public string Message
        {
            get { return (string) GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        private static void OnMessagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dialog = (d as UnhandledExceptionWindow);
            if (dialog == null) return;

            dialog.OnMessageChanged((string) e.NewValue);
        }

        private void OnMessageChanged(string d)
        {
            messageTextBlock.Text = d;
        }

        public static readonly DependencyProperty DescProperty = DependencyProperty.Register(
            "Desc",
            typeof(string),
            typeof(UnhandledExceptionWindow),
            new PropertyMetadata("", new PropertyChangedCallback(OnDescPropertyChanged)));

        public string Desc
        {
            get { return (string) GetValue(DescProperty); }
            set { SetValue(DescProperty, value); }
        }

        private static void OnDescPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dialog = (d as UnhandledExceptionWindow);
            if (dialog == null) return;

            dialog.OnDescChanged((string) e.NewValue);
        }

        private void OnDescChanged(string d)
        {
            descTextBox.Text = d;
            // Null and empty both collapse the box. Because the callback never runs for the
            // default empty value, the box keeps its XAML visibility until Desc is first set to
            // something else.
            descTextBox.Visibility = string.IsNullOrEmpty(d) ? Visibility.Collapsed : Visibility.Visible;
        }

        private void OKButton_OnClick(object sender,
            RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        private void TopView_OnMouseLeftButtonDown(object sender,
            MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, which the event behind this handler
            // ensures at the moment of the call.
            this.DragMove();
        }
    }
}
