/*
 * Shows a popup once based on a stored boolean setting and turns it off for good after the user
 * responds. When the popup loads, the setting named by Key decides whether it opens. If it opens
 * and its placement target is a button, the first click on that button closes the popup, writes
 * false to the setting so later loads keep it closed, and unhooks itself.
 */
using ElneRex.Extensions;
using ElneRex.Settings;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace ElneRex.Behaviors
{
    public class OpenStateTooltipBehavior : System.Windows.Interactivity.Behavior<Popup>
    {
        private ButtonBase triggerButton;

        /// <summary>
        /// 통신을 위한 key.
        /// </summary>
        private string key;

        /// <summary>
        /// 업데이트 토스트를 강제로 보여주도록 한다. 
        /// </summary>
        private static bool forceShowUpdateToast;

        /// <summary>
        /// Name of the setting that holds the open state.
        /// </summary>
        public string Key
        {
            get => key;
            set => key = value;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            
            AssociatedObject.Loaded += AssociatedObjectOnLoaded;
        }

        protected override void OnDetaching()
        {
            // explicit unhooking event
            AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
            
            base.OnDetaching();
        }

        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs e)
        {
            // When the setting is absent, the default of false keeps the popup closed.
            var showTooltip = AppSettings.GetSetting(Key, false);
            SetOpenState(showTooltip);

            if (showTooltip)
            {
                // Only a ButtonBase placement target can dismiss the popup; with any other target
                // it stays open.
                triggerButton = AssociatedObject.PlacementTarget as ButtonBase;
                if (triggerButton != null) triggerButton.Click += TriggerButtonOnClick;
            }
        }

        private void TriggerButtonOnClick(object sender, RoutedEventArgs e)
        {
            SetOpenState(false);
            AppSettings.SetSetting(Key, false);
            triggerButton.Click -= TriggerButtonOnClick;
        }

        private void SetOpenState(bool v)
        {
            AssociatedObject.IsOpen = v;
        }
    }
}
