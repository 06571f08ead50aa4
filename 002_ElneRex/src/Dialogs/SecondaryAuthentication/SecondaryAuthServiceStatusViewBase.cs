/*
 * Base for the status views: it declares the IsInUse dependency property and forwards every change
 * to the virtual OnIsInUseChanged, which subclasses override to update their visuals.
 */
using System.Windows;
using System.Windows.Controls;
namespace ElneRex.Dialogs.SecondaryAuthentication
{
    public class SecondaryAuthServiceStatusViewBase : UserControl
    {
        public static readonly DependencyProperty IsInUseProperty =
            DependencyProperty.Register(
                "IsInUse",
                typeof(bool),
                typeof(SecondaryAuthServiceStatusViewBase),
                new FrameworkPropertyMetadata(false, OnIsInUsePropertyChanged));

        public bool IsInUse
        {
            get { return (bool)GetValue(IsInUseProperty); }
            set { SetValue(IsInUseProperty, value); }
        }

        /// <summary>
        /// WPF calls this only when the effective value changes, so a view left at the default
        /// false never receives an initial OnIsInUseChanged call.
        /// </summary>
        private static void OnIsInUsePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as SecondaryAuthServiceStatusViewBase;
            if (view == null)
            {
                return;
            }

            view.OnIsInUseChanged((bool)e.NewValue);
        }

        /// <summary>
        /// Empty by default, so a subclass that does not override it ignores IsInUse changes.
        /// </summary>
        protected virtual void OnIsInUseChanged(bool isInUse)
        {
        }
    }

}
