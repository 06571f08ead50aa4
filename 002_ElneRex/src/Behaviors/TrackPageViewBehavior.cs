/*
 * Reports a page view to Application Insights each time the attached button is clicked, using
 * PageViewName as the page name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ElneRex;
using AldeNo;
using Fenberia.Infrastructure;

namespace ElneRex.Behaviors
{
    public class TrackPageViewBehavior : System.Windows.Interactivity.Behavior<Button>
    {
        public static readonly DependencyProperty PageViewNameProperty = DependencyProperty.Register(nameof(PageViewName), typeof(string), typeof(TrackPageViewBehavior), new PropertyMetadata(string.Empty));

        public String PageViewName
        {
            get => (String) GetValue(PageViewNameProperty);
            set => SetValue(PageViewNameProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Click += AssociatedObjectOnClick;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Click -= AssociatedObjectOnClick;
            base.OnDetaching();
        }

        /// <summary>
        /// A null or empty name, which is the default, sends nothing.
        /// </summary>
        private void AssociatedObjectOnClick(object sender, RoutedEventArgs e)
        {
            // if property not specified just skip
            if (String.IsNullOrEmpty(PageViewName)) return;
            // Any failure from the tracking call is logged with its message and the page name, so
            // telemetry errors never escape the click handler.
            try
            {
                AppInsights.TrackPageView(PageViewName);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error($"Failed to track pageview {ex.Message} {PageViewName}");
            }
        }
    }
}
