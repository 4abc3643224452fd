/*
 * Shows a software-query failure as an offline troubleshooting page, with a fixed primary
 * description and the exception's user-visible message.
 */
using NationalInstruments.SystemConfiguration;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemDiagram.Design;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    internal sealed class SoftwareQueryErrorPageViewModel : OfflineTroubleshootingPageViewModel
    {
        public SoftwareQueryErrorPageViewModel(IPageNavigator pageNavigator, SystemConfigurationException exception)
        : base(pageNavigator, SoftwareDialogPage.SoftwareQueryError)
        {
            // The message is formatted once here and kept, so the page does not hold the exception
            // object itself.
            ExceptionMessage = exception.FormatUserVisibleMessage();
        }

        public override string OperationDescription => LocalizedStrings.InstallDialog_ErrorPrimaryText;

        public string ExceptionMessage { get; }
    }
}
