/*
 * Builds the success page of the software dialog, with a status line naming the host and a
 * relabeled close command.
 */
using System.Globalization;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemDiagram.Design;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    internal sealed class InstallSucceededPageViewModel : BasePageViewModel
    {
        public InstallSucceededPageViewModel(IPageNavigator pageNavigator, string hostname)
            : base(pageNavigator, SoftwareDialogPage.InstallSucceeded, MultistageDialogState.Success)
        {
            CloseCommand.Text = LocalizedStrings.Dialog_CloseButton;
            OperationDescription = string.Format(
                CultureInfo.CurrentCulture,
                LocalizedStrings.InstallDialog_SoftwareUpdateSucceeded,
                hostname);
        }

        protected override void OnClose()
        {
            // Closing from this page asks the navigator to close the dialog, passing true.
            PageNavigator.RequestClose(true);
        }
    }
}
