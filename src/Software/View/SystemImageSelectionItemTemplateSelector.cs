/*
 * Picks the data template for each entry of the system image selection list from the entry's
 * runtime type and fields, checking in a fixed order: a zero-found entry, then an entry with an
 * image id, then a custom installation, then category headers split by whether they have a
 * description.
 */
using System.Windows;
using System.Windows.Controls;
using NationalInstruments.Remote.SystemManagement.Software.ViewModel;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    internal sealed class SystemImageSelectionItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TopLevelWithDescriptionTemplate { get; set; }

        public DataTemplate IndentedCategoryTemplate { get; set; }

        public DataTemplate CustomInstallTemplate { get; set; }

        public DataTemplate IndentedSimpleTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ZeroFoundChoice)
            {
                return IndentedSimpleTemplate;
            }

            // Any item that is neither a ZeroFoundChoice nor a SystemImageChoice throws
            // InvalidCastException here.
            SystemImageChoice systemImageChoice = (SystemImageChoice)item;
            if (!string.IsNullOrEmpty(systemImageChoice.SystemImage?.Id))
            {
                return IndentedSimpleTemplate;
            }

            // Tested after the image id, so a custom installation entry that carried an id would
            // get the simple template instead.
            if (systemImageChoice is CustomInstallationChoice)
            {
                return CustomInstallTemplate;
            }

            if (string.IsNullOrEmpty(systemImageChoice.Description))
            {
                return IndentedCategoryTemplate;
            }

            return TopLevelWithDescriptionTemplate;
        }
    }
}
