/*
 * Pairs the body and footer templates for one software-dialog page, kept as a resource that
 * PageTemplateSelector looks up.
 */
using System.Windows;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    /// <summary>
    /// XAML content placed inside the element sets PageTemplate.
    /// </summary>
    [System.Windows.Markup.ContentProperty(nameof(PageTemplate))]
    [System.ComponentModel.DefaultProperty(nameof(PageTemplate))]
    internal sealed class SoftwareDialogPageView
    {
        public DataTemplate? PageTemplate { get; set; }

        public DataTemplate? FooterTemplate { get; set; }
    }
}
