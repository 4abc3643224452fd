using System.Windows;
using System.Windows.Controls;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    /// <summary>
    /// This class adds an attached property to <see cref="ScrollViewer"/> that gets
    /// it hooked up to auto-scroll when new content appears.
    /// </summary>
    internal static class AutoScroll
    {
        /// <summary>
        /// Gets <see cref="EnabledProperty"/> off of a given ScrollViewer.
        /// </summary>
        public static bool GetEnabled(ScrollViewer scrollViewer) =>
            (bool)scrollViewer.GetValue(EnabledProperty);

        /// <summary>
        /// Sets <see cref="EnabledProperty"/> on a given ScrollViewer.
        /// </summary>
        public static void SetEnabled(ScrollViewer scrollViewer, bool enabled) =>
            scrollViewer.SetValue(EnabledProperty, enabled);

        /// <summary>
        /// Handles a change on <see cref="EnabledProperty"/> (called when an attached property on a control is set).
        /// </summary>
        /// <param name="d">Dependency object</param>
        /// <param name="e">Event args</param>
        private static void OnAutoScrollEnabledChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Only ScrollViewer targets are hooked; setting the property on any other element does
            // nothing.
            if (d is ScrollViewer scrollViewer)
            {
                // Setting true repeatedly adds the handler more than once, while false removes
                // only one subscription.
                if ((bool)e.NewValue)
                {
                    scrollViewer.ScrollChanged += Target_ScrollChanged;
                }
                else
                {
                    scrollViewer.ScrollChanged -= Target_ScrollChanged;
                }
            }
        }

        /// <summary>
        /// Runs on every scroll change, including the user's own scrolling, but only jumps when
        /// already near the bottom.
        /// </summary>
        private static void Target_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (sender is ScrollViewer scrollViewer)
            {
                // Keep following new content only while the view was near the bottom before the
                // content grew, so the growth of this change is left out of the gap.
                if (scrollViewer.ScrollableHeight - e.ExtentHeightChange - scrollViewer.VerticalOffset < NearZeroPixelThreshold)
                {
                    // For example, with ScrollableHeight 500 before the growth and VerticalOffset
                    // 495 the gap is 5, below the 10 pixel threshold, so the view follows new
                    // content; at offset 480 it stays put.
                    scrollViewer.ScrollToBottom();
                }
            }
        }

        /// <summary>
        /// Threshold to consider pixel computations "near zero".
        /// </summary>
        private const double NearZeroPixelThreshold = 10.0;

        /// <summary>
        /// Determines whether to enable auto-scrolling for a <see cref="ScrollViewer"/>.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.RegisterAttached("Enabled", typeof(bool), typeof(AutoScroll),
                new PropertyMetadata(false, OnAutoScrollEnabledChanged));
    }
}
