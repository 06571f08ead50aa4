using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Fenberia.Controls
{
    /// <summary>
    /// A text box that shows its PlaceHolder text in grey while it is empty.
    /// </summary>
    public class PlaceHolderTextBox : TextBox
    {
        public static readonly DependencyProperty PlaceHolderProperty = DependencyProperty.Register(
            nameof(PlaceHolder), typeof(string), typeof(PlaceHolderTextBox),
            new PropertyMetadata(null, (d, e) => ((PlaceHolderTextBox)d).UpdatePlaceHolder()));

        public string PlaceHolder
        {
            get { return (string)GetValue(PlaceHolderProperty); }
            set { SetValue(PlaceHolderProperty, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            UpdatePlaceHolder();
        }

        private void UpdatePlaceHolder()
        {
            if (string.IsNullOrEmpty(Text) && !string.IsNullOrEmpty(PlaceHolder))
            {
                var hint = new TextBlock { Text = PlaceHolder, Foreground = Brushes.Gray, Margin = new Thickness(2, 0, 0, 0) };
                Background = new VisualBrush(hint) { Stretch = Stretch.None, AlignmentX = AlignmentX.Left };
            }
            else
            {
                ClearValue(BackgroundProperty);
            }
        }
    }
}
