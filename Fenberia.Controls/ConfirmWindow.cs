using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Fenberia.Controls
{
    /// <summary>
    /// Confirm dialog: title, message, detail, optional link, an OK button and (when it has a text)
    /// a Cancel button, and an optional "don't ask again" box. Result is true for OK, false for
    /// Cancel and null when closed otherwise.
    /// </summary>
    public class ConfirmWindow : Window
    {
        protected readonly TextBlock TitleText = new TextBlock { FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed, Margin = new Thickness(0, 0, 0, 8) };
        protected readonly TextBlock MessageText = new TextBlock { TextWrapping = TextWrapping.Wrap };
        protected readonly TextBlock DetailText = new TextBlock { TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed, Margin = new Thickness(0, 8, 0, 0) };
        private readonly Hyperlink link = new Hyperlink();
        private readonly TextBlock linkBlock;
        private readonly CheckBox notAskAnymore = new CheckBox { Visibility = Visibility.Collapsed, Margin = new Thickness(0, 8, 0, 0), Content = "Don't ask again" };
        private readonly Button okButton = new Button { Content = "OK", IsDefault = true, MinWidth = 80 };
        private readonly Button cancelButton = new Button { Content = "Cancel", IsCancel = true, MinWidth = 80, Margin = new Thickness(8, 0, 0, 0), Visibility = Visibility.Collapsed };
        private string hyperlinkUri;

        public ConfirmWindow()
        {
            Width = 420;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            linkBlock = new TextBlock(link) { Visibility = Visibility.Collapsed, Margin = new Thickness(0, 8, 0, 0) };
            link.Click += (s, e) => DialogHelper.OpenUri(hyperlinkUri);
            okButton.Click += (s, e) => Finish(true);
            cancelButton.Click += (s, e) => Finish(false);
            Content = new StackPanel
            {
                Margin = new Thickness(16),
                Children =
                {
                    TitleText, MessageText, DetailText, linkBlock, notAskAnymore,
                    new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        HorizontalAlignment = HorizontalAlignment.Right,
                        Margin = new Thickness(0, 12, 0, 0),
                        Children = { okButton, cancelButton }
                    }
                }
            };
        }

        public bool? Result { get; private set; }

        public bool IsCountdown { get; set; }

        public void SetMessage(string message)
        {
            MessageText.Text = message;
        }

        public void SetOk(string text)
        {
            if (!string.IsNullOrEmpty(text))
                okButton.Content = text;
        }

        /// <summary>
        /// The Cancel button shows only when it has a text.
        /// </summary>
        public void SetCancel(string text)
        {
            cancelButton.Content = text;
            cancelButton.Visibility = string.IsNullOrEmpty(text) ? Visibility.Collapsed : Visibility.Visible;
        }

        public void SetAllowShowDonAskAnymore(bool allow)
        {
            notAskAnymore.Visibility = allow ? Visibility.Visible : Visibility.Collapsed;
        }

        public void SetNotAskAnymoreStatus(bool isNotAskAnymore)
        {
            notAskAnymore.IsChecked = isNotAskAnymore;
        }

        protected void SetTitle(string title)
        {
            TitleText.Text = title;
            TitleText.Visibility = string.IsNullOrEmpty(title) ? Visibility.Collapsed : Visibility.Visible;
        }

        protected void SetDetail(string detail)
        {
            DetailText.Text = detail;
            DetailText.Visibility = string.IsNullOrEmpty(detail) ? Visibility.Collapsed : Visibility.Visible;
        }

        protected void SetHyperlink(string text, string uri)
        {
            link.Inlines.Clear();
            link.Inlines.Add(text ?? string.Empty);
            linkBlock.Visibility = string.IsNullOrEmpty(text) ? Visibility.Collapsed : Visibility.Visible;
            hyperlinkUri = uri;
        }

        private void Finish(bool result)
        {
            Result = result;
            DialogHelper.Close(this, result);
        }

        /// <summary>
        /// Notice with one OK button and an optional link: Ok when OK is clicked, else None.
        /// </summary>
        public static Task<ConfirmWindowResult> ShowAsync(string message, string okText, string hyperlinkText, string hyperlinkUri)
        {
            ConfirmWindow window = null;
            DialogHelper.ShowOwned(() =>
            {
                window = new ConfirmWindow();
                window.SetMessage(message);
                window.SetOk(okText);
                window.SetHyperlink(hyperlinkText, hyperlinkUri);
                return window;
            });
            return Task.FromResult(window.Result == true ? ConfirmWindowResult.Ok : ConfirmWindowResult.None);
        }

        /// <summary>
        /// Question with a title and detail: Yes for OK, No for Cancel (shown when showCancel),
        /// None when closed otherwise.
        /// </summary>
        public static Task<ConfirmWindowResult> ShowAsync(string title, string message, string detail, bool showCancel, bool isNotAskAnymore, bool allowDonAskAnymore)
        {
            ConfirmWindow window = null;
            DialogHelper.ShowOwned(() =>
            {
                window = new ConfirmWindow();
                window.Title = title ?? string.Empty;
                window.SetTitle(title);
                window.SetMessage(message);
                window.SetDetail(detail);
                window.SetCancel(showCancel ? "Cancel" : null);
                window.SetNotAskAnymoreStatus(isNotAskAnymore);
                window.SetAllowShowDonAskAnymore(allowDonAskAnymore);
                return window;
            });
            ConfirmWindowResult result = window.Result == null ? ConfirmWindowResult.None
                : window.Result == true ? ConfirmWindowResult.Yes : ConfirmWindowResult.No;
            return Task.FromResult(result);
        }
    }
}
