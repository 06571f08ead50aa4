using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fenberia.Controls
{
    /// <summary>
    /// A list box that raises ItemClick with the clicked item whenever an item is clicked, also when
    /// it is already selected.
    /// </summary>
    public class ItemClickListBox : ListBox
    {
        public event EventHandler<object> ItemClick;

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            var container = ContainerFromElement(this, e.OriginalSource as DependencyObject) as ListBoxItem;
            if (container != null)
                ItemClick?.Invoke(this, ItemContainerGenerator.ItemFromContainer(container));
        }
    }
}
