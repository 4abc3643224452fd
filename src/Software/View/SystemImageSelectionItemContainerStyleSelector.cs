using System.Windows;
using System.Windows.Controls;
using NationalInstruments.Remote.SystemManagement.Software.ViewModel;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    /// <summary>
    /// Picks the item container style for the system image list, keeping the same split into
    /// choices and header levels as SystemImageSelectionItemTemplateSelector.
    /// </summary>
    internal sealed class SystemImageSelectionItemContainerStyleSelector : StyleSelector
    {
        public Style TopLevelCategoryStyle { get; set; }

        public Style SecondaryCategoryStyle { get; set; }

        public Style ChoiceStyle { get; set; }

        /// <summary>
        /// Order matters: ZeroFoundChoice has no system image id, so it is tested first to get
        /// ChoiceStyle rather than a header style; any item that is not a SystemImageChoice throws
        /// InvalidCastException.
        /// </summary>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is ZeroFoundChoice)
            {
                return ChoiceStyle;
            }

            SystemImageChoice systemImageChoice = (SystemImageChoice)item;
            // An item with a system image id, or a custom installation entry, is a selectable
            // choice; only items with neither are treated as category headers.
            if (!string.IsNullOrEmpty(systemImageChoice.SystemImage?.Id) || systemImageChoice is CustomInstallationChoice)
            {
                return ChoiceStyle;
            }

            // Headers are split by description: a non-empty description marks a top-level
            // category, an empty or null one a secondary category.
            if (!string.IsNullOrEmpty(systemImageChoice.Description))
            {
                return TopLevelCategoryStyle;
            }

            return SecondaryCategoryStyle;
        }
    }
}
