/*
 * Builds the error page of the software dialog: it keeps the failure details, sets a status line
 * naming the host and relabels the close command.
 */
using System.Globalization;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemDiagram.Design;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    internal sealed class InstallFailedPageViewModel : BasePageViewModel
    {
        public InstallFailedPageViewModel(IPageNavigator pageNavigator, string resultDetails, string hostname)
            : base(pageNavigator, SoftwareDialogPage.InstallFailed, MultistageDialogState.Error)
        {
            ResultDetails = resultDetails;

            CloseCommand.Text = LocalizedStrings.Dialog_CloseButton;
            OperationDescription = string.Format(
                CultureInfo.CurrentCulture,
                LocalizedStrings.InstallDialog_SoftwareUpdateFailed,
                hostname);
        }

        /// <summary>
        /// Details text shown on the page; the review and progress pages pass the user-visible
        /// message of the exception that stopped them.
        /// </summary>
        public string ResultDetails { get; }
    }
}
