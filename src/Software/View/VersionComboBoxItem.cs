using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    internal sealed class VersionComboBoxItem : ComboBoxItem
    {
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // Null when the item is hosted by anything other than a VersionComboBox; nothing is
            // notified then.
            VersionComboBox? parent = ItemsControl.ItemsControlFromItemContainer(this) as VersionComboBox;

            // Since we don't get a selection changed event when the index of the
            // selected item does not change we need to notify the parent combobox
            // that the mouse was pressed on one of its items.
            parent?.NotifyComboBoxItemMouseUp(this);
        }
    }
}
