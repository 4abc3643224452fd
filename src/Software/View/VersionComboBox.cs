/*
 * A combo box for picking versions that adds notification-related bindable properties and uses its
 * own item containers, so that a click on the already selected item still pushes the selection
 * back through the SelectedItem binding. VersionComboBoxItem reports each left mouse-up to
 * NotifyComboBoxItemMouseUp, which updates the binding source even when the selected index did not
 * change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    internal sealed class VersionComboBox : ComboBox
    {
        public static DependencyProperty HasNotificationProperty;
        public static DependencyProperty NotificationGlyphBrushProperty;
        public static DependencyProperty AlwaysShowDropDownArrowProperty;

        static VersionComboBox()
        {
            // Registered without metadata, so HasNotification and AlwaysShowDropDownArrow default
            // to false and NotificationGlyphBrush to null.
            VersionComboBox.HasNotificationProperty = DependencyProperty.Register("HasNotification", typeof(bool), typeof(VersionComboBox));
            VersionComboBox.NotificationGlyphBrushProperty = DependencyProperty.Register("NotificationGlyphBrush", typeof(Brush), typeof(VersionComboBox));
            VersionComboBox.AlwaysShowDropDownArrowProperty = DependencyProperty.Register("AlwaysShowDropDownArrow", typeof(bool), typeof(VersionComboBox));
            // Makes WPF look up the default template by the VersionComboBox type instead of
            // reusing the ComboBox style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(VersionComboBox), new FrameworkPropertyMetadata(typeof(VersionComboBox)));
        }

        public bool HasNotification
        {
            get
            {
                return (bool)GetValue(VersionComboBox.HasNotificationProperty);
            }
            set
            {
                SetValue(VersionComboBox.HasNotificationProperty, value);
            }
        }

        public Brush NotificationGlyphBrush
        {
            get
            {
                return (Brush)GetValue(VersionComboBox.NotificationGlyphBrushProperty);
            }
            set
            {
                SetValue(VersionComboBox.NotificationGlyphBrushProperty, value);
            }
        }

        public bool AlwaysShowDropDownArrow
        {
            get
            {
                return (bool)GetValue(VersionComboBox.AlwaysShowDropDownArrowProperty);
            }
            set
            {
                SetValue(VersionComboBox.AlwaysShowDropDownArrowProperty, value);
            }
        }

        internal void NotifyComboBoxItemMouseUp(VersionComboBoxItem item)
        {
            // Requires SelectedItem to be bound; with no binding GetBindingExpression returns null
            // and this call throws.
            GetBindingExpression(Selector.SelectedItemProperty).UpdateSource();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new VersionComboBoxItem();
        }
    }
}
