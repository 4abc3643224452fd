/*
 * Picks a WPF data template for a package row. A selectable component passing HasMoreThan(1) on
 * AllVersionComponents gets MultipleVersionTemplate, and any other selectable component gets
 * SingleVersionTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    internal sealed class PackageVersionTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate? SelectTemplate(object item, DependencyObject container)
        {
            if (item is Remote.SystemManagement.Software.ViewModel.SelectableComponentViewModel selectableComponent)
                return selectableComponent.AllVersionComponents.HasMoreThan(1)
                    ? MultipleVersionTemplate
                    : SingleVersionTemplate;

            // Items of any other type get no template from this selector.
            return null;
        }

        public DataTemplate? SingleVersionTemplate { get; set; }

        public DataTemplate? MultipleVersionTemplate { get; set; }
    }
}
