/*
 * Warns that formatting erases the target before a chosen system image is installed, and leads
 * either back to the image selection page or forward to the format page. The warning text is
 * picked once in the constructor from the previous page's selected choice. Back and Next are both
 * enabled from the start.
 */
using System.Threading.Tasks;
using NationalInstruments.Remote.SystemManagement.Software.Model;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemDiagram.Design;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// Warns that formatting erases the target before the chosen image is installed. Back returns to
    /// the image selection page it came from.
    /// </summary>
    internal sealed class FormatWarningPageViewModel : BasePageViewModel
    {
        private readonly SoftwareManagementModel _softwareManagementModel;
        private readonly SystemImageSelectionPageViewModel _previousPage;
        private readonly SoftwareComponent _systemImage;

        public FormatWarningPageViewModel(SoftwareManagementModel softwareManagementModel, SystemImageSelectionPageViewModel previousPage, SoftwareComponent systemImage)
            : base(previousPage.PageNavigator, SoftwareDialogPage.FormatWarning, MultistageDialogState.Normal)
        {
            _softwareManagementModel = softwareManagementModel;
            _previousPage = previousPage;
            _systemImage = systemImage;

            // A base system image choice gets the base-image warning text; every other choice gets
            // the legacy warning text.
            OperationDescription = previousPage.SelectedChoice.IsBaseSystemImage
                ? LocalizedStrings.InstallDialog_Format_WarningBaseImage
                : LocalizedStrings.InstallDialog_Format_WarningLegacy;

            NavigateBackCommand.SetCanExecute(true);
            NavigateNextCommand.SetCanExecute(true);
            NavigateNextCommand.Text = LocalizedStrings.FormatDialog_FormatButton;
        }

        public override string LearnMoreTopic => "formatrt";

        public string WarningDetail => LocalizedStrings.InstallDialog_Format_WarningDetail;

        public string SystemImageTitle => _systemImage.Title;

        protected override void OnBack()
        {
            // The same previous page object is made active again, so it shows whatever state it
            // held when this page opened.
            PageNavigator.SetActiveViewModel(_previousPage);
        }

        protected override Task OnNextAsync()
        {
            // The format page gets the same model and image, and this method returns its
            // initialization task.
            var formatPage = new FormatPageViewModel(PageNavigator, _softwareManagementModel, _systemImage);
            return formatPage.InitializeAsync();
        }
    }
}
