using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Fenberia.Controls
{
    /// <summary>
    /// Alert dialog: a title, a message, an optional link and error details, and one OK button
    /// that closes it with true.
    /// </summary>
    public class AlertWindow : Window
    {
        public readonly TextBlock txtTitle = new TextBlock { FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8) };
        public readonly TextBlock txtDescription = new TextBlock { TextWrapping = TextWrapping.Wrap };
        private readonly Hyperlink link = new Hyperlink();
        private readonly TextBlock linkBlock;
        private readonly Button okButton = new Button { Content = "OK", IsDefault = true, MinWidth = 80, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0) };
        private string hyperlinkUri;

        public AlertWindow()
        {
            Width = 420;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            linkBlock = new TextBlock(link) { Visibility = Visibility.Collapsed, Margin = new Thickness(0, 8, 0, 0) };
            link.Click += (s, e) => DialogHelper.OpenUri(hyperlinkUri);
            okButton.Click += (s, e) => DialogHelper.Close(this, true);
            ErrorDetails = new ErrorControl { Margin = new Thickness(0, 8, 0, 0) };
            Content = new StackPanel
            {
                Margin = new Thickness(16),
                Children = { txtTitle, txtDescription, linkBlock, ErrorDetails, okButton }
            };
            Loaded += OnLoaded;
        }

        public string Message
        {
            get { return txtDescription.Text; }
            set { txtDescription.Text = value; }
        }

        public ErrorControl ErrorDetails { get; }

        /// <summary>
        /// Translator for the window's own texts (message and link text), applied when it loads.
        /// </summary>
        public Func<string, Task<string>> Translate { get; set; }

        public void SetMessage(string message)
        {
            Message = message;
        }

        public void SetOkText(string text)
        {
            okButton.Content = text;
        }

        public void SetHyperlinkText(string text)
        {
            link.Inlines.Clear();
            link.Inlines.Add(text ?? string.Empty);
            linkBlock.Visibility = string.IsNullOrEmpty(text) ? Visibility.Collapsed : Visibility.Visible;
        }

        public void SetHyperlinkUri(string uri)
        {
            hyperlinkUri = uri;
        }

        public bool? ShowDialog(string message)
        {
            SetMessage(message);
            return ShowDialog();
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (Translate == null)
                return;
            if (!string.IsNullOrEmpty(Message))
                Message = await Translate(Message);
            string linkText = new TextRange(link.ContentStart, link.ContentEnd).Text;
            if (!string.IsNullOrEmpty(linkText))
                SetHyperlinkText(await Translate(linkText));
        }
    }
}
