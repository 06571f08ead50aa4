using System;
using System.Windows;
using System.Windows.Controls;

namespace Fenberia.Controls
{
    /// <summary>
    /// Shows the details of an error (message and exception text); hidden while there is none.
    /// </summary>
    public class ErrorControl : UserControl
    {
        private readonly TextBox details = new TextBox
        {
            IsReadOnly = true,
            TextWrapping = TextWrapping.Wrap,
            MaxHeight = 200,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto
        };

        public ErrorControl()
        {
            Content = details;
            Visibility = Visibility.Collapsed;
        }

        public void SetException(Exception exception, string message)
        {
            string text = string.IsNullOrEmpty(message) ? string.Empty : message + Environment.NewLine;
            details.Text = text + (exception == null ? string.Empty : exception.ToString());
            Visibility = string.IsNullOrEmpty(details.Text) ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
