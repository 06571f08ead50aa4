/*
 * Keeps a popup placed next to its target when the window that holds the target moves, resizes or
 * changes state. When the popup loads, the window is found from PlacementTarget and its
 * LocationChanged, SizeChanged and StateChanged events are hooked. Each of those events nudges the
 * popup's vertical offset so it recomputes its position.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using ElneRex.Extensions;

namespace ElneRex.Behaviors
{
    public class TrackingPositionPopupBehavior : System.Windows.Interactivity.Behavior<Popup>
    {
        /// <summary>
        /// Looked up again on each access from the current placement target, so loading and
        /// unloading each search separately.
        /// </summary>
        private Window ParentWindow => AssociatedObject.PlacementTarget.FindParent<Window>();

        protected override void OnAttached()
        {
            base.OnAttached();
            
            AssociatedObject.Loaded += (sender, e) =>
            {
                var window = ParentWindow;
                if (window != null)
                {
                    window.LocationChanged += RootOnLocationChanged;
                    window.SizeChanged += this.RootOnSizeChanged;
                    window.StateChanged += this.RootOnStateChanged;
                }
            };
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            // Unhooking waits for the popup's Unloaded event after detaching, looking up the
            // window again then.
            AssociatedObject.Unloaded += (sender, e) =>
            {
                var window = this.ParentWindow;
                if (window != null)
                {
                    window.LocationChanged -= RootOnLocationChanged;
                    window.SizeChanged -= this.RootOnSizeChanged;
                    window.StateChanged -= this.RootOnStateChanged;
                }
            };
        }

        private void RootOnStateChanged(object sender, System.EventArgs e)
        {
            SetPopupPosition();
        }

        private void RootOnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetPopupPosition();
        }

        private void RootOnLocationChanged(object sender, System.EventArgs e)
        {
            SetPopupPosition();
        }

        private void SetPopupPosition()
        {
            // After detaching, AssociatedObject is null and there is nothing to move.
            if (AssociatedObject == null)
            {
                return;
            }

            var popupVerticalOffset = AssociatedObject.VerticalOffset;
            // Moving the offset by one and straight back makes the popup recalculate its placement
            // while leaving the offset where it was, for example 12 to 13 and back to 12.
            AssociatedObject.VerticalOffset = popupVerticalOffset + 1;
            AssociatedObject.VerticalOffset = popupVerticalOffset;
        }
    }
}
