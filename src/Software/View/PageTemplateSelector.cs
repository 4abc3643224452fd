/*
 * Chooses a software-dialog page's body or footer template, depending on ForFooter, from a
 * SoftwareDialogPageView resource keyed on the page.
 */
using System.Windows;
using System.Windows.Controls;
using NationalInstruments.Remote.SystemManagement.Software.ViewModel;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    internal sealed class PageTemplateSelector : DataTemplateSelector
    {
        public bool ForFooter { get; set; }

        public DataTemplate? DefaultTemplate { get; set; }

        public override DataTemplate? SelectTemplate(object item, DependencyObject container)
        {
            if (!(item is IPageViewModel pageItem))
                return null;

            // For example, a Page whose text is Summary looks up the key
            // SoftwareDialogPage.Summary from the container; a non-FrameworkElement container
            // gives null.
            var pageView = (container as FrameworkElement)?.TryFindResource($"SoftwareDialogPage.{pageItem.Page}") as SoftwareDialogPageView;
            // DefaultTemplate applies only when the resource exists but lacks the wanted template;
            // a missing resource returns null.
            return pageView != null ? (ForFooter ? pageView.FooterTemplate : pageView.PageTemplate) ?? DefaultTemplate : null;
        }
    }
}
