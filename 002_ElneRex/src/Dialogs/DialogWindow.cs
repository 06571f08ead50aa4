using System;
using System.Windows;
using System.Windows.Data;
using ElneRex.DialogLocators;

namespace ElneRex.Dialogs
{
    /// <summary>
    /// Standard window for dialogs shown through the dialog service: its content is the view the
    /// type locator found for the view model it gets as DataContext, and its title follows the
    /// view model's Title.
    /// </summary>
    public class DialogWindow : DialogWindowBase
    {
        public DialogWindow()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            SetBinding(TitleProperty, new Binding("Title"));
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Type viewType = e.NewValue == null ? null : DialogNamingConventionTypeLocator.Registry.Resolve(e.NewValue.GetType());
            Content = viewType != null && !typeof(Window).IsAssignableFrom(viewType) ? Activator.CreateInstance(viewType) : null;
        }
    }
}
