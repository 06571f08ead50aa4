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
    }
}
