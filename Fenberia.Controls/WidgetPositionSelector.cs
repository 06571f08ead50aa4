using System;
using System.Windows;
using System.Windows.Controls;

namespace Fenberia.Controls
{
    /// <summary>
    /// Selectable widget position: a click toggles IsSelected, and each change raises
    /// OnIsSelectedChanged.
    /// </summary>
    public class WidgetPositionSelector : Button
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            nameof(IsSelected), typeof(bool), typeof(WidgetPositionSelector),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((WidgetPositionSelector)d).OnIsSelectedChanged?.Invoke(d, EventArgs.Empty)));

        public event EventHandler OnIsSelectedChanged;

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            IsSelected = !IsSelected;
        }
    }
}
