/*
 * Animates a RangeBase's value from its old to its new value whenever it changes, instead of
 * letting it jump. The ValueChanged handler builds a DoubleAnimation over Duration milliseconds
 * and starts it on ValueProperty. A running flag, cleared by the animation's Completed event,
 * makes later changes pass through unanimated until the current animation ends.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace ElneRex.Behaviors
{
    public class AnimateRangeBehavior : System.Windows.Interactivity.Behavior<RangeBase>
    {
        public static double DefaultDuration;

        /// <summary>
        /// The desired duration of the animation.
        /// </summary>
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register(nameof(Duration), typeof(double), typeof(AnimateRangeBehavior), new FrameworkPropertyMetadata(DefaultDuration));

        /// <summary>
        /// Milliseconds for each animation; 300 makes a change from 20 to 80 sweep over 0.3
        /// seconds.
        /// </summary>
        public double Duration
        {
            get => (double) GetValue(DurationProperty);
            set => SetValue(DurationProperty, value);
        }

        /// <summary>
        /// Animate by the incremental change. Usually there is no need to use it. Just remain default.
        /// </summary>
        public static readonly DependencyProperty LeastBandProperty = DependencyProperty.Register(nameof(LeastBand), typeof(double), typeof(AnimateRangeBehavior),
            new FrameworkPropertyMetadata(0d));

        private bool isRunning = false;

        public double LeastBand
        {
            get => (double) GetValue(LeastBandProperty);
            set => SetValue(LeastBandProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.ValueChanged += ProgressBar_ValueChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.ValueChanged -= ProgressBar_ValueChanged;
        }

        private void ProgressBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Skipped while an animation runs, which also ignores changes raised by the animation
            // itself. Because only the signed difference is compared, any decrease is below the
            // default LeastBand of 0 and is never animated; with LeastBand 10, a rise from 20 to
            // 25 is skipped.
            if (isRunning || e.NewValue - e.OldValue < LeastBand) return;

            isRunning = true;
            // FillBehavior.Stop removes the animation when it ends, so the control shows its base
            // value again, which the change has already set to the new value.
            var animation = new DoubleAnimation(e.OldValue, e.NewValue, new Duration(TimeSpan.FromMilliseconds(Duration)), FillBehavior.Stop);
            animation.Completed += Animation_Completed;

            AssociatedObject.BeginAnimation(RangeBase.ValueProperty, animation);
            e.Handled = true;
        }

        private void Animation_Completed(object sender, EventArgs args)
        {
            isRunning = false;
        }
    }
}
