using NationalInstruments.Restricted.Remote.Resources;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
	/// <summary>
	/// View Model controlling the action taken when no feeds are available.
	/// </summary>
	internal class OfflineTroubleshootingPageViewModel : BasePageViewModel
	{
		public OfflineTroubleshootingPageViewModel(IPageNavigator pageNavigator) : this(pageNavigator, SoftwareDialogPage.OfflineTroubleshooting)
		{
		}

		/// <summary>
		/// Protected so derived pages can reuse this layout under a different SoftwareDialogPage
		/// while keeping the close-only navigation.
		/// </summary>
		protected OfflineTroubleshootingPageViewModel(IPageNavigator pageNavigator, SoftwareDialogPage page) : base(pageNavigator, page, NationalInstruments.SystemDiagram.Design.MultistageDialogState.LastProgressPage)
		{
			// This is the final page: back and next are both hidden, leaving Close as the only way
			// out of the dialog.
			NavigateBackCommand.SetCanExecute(false, System.Windows.Visibility.Collapsed);
			NavigateNextCommand.SetCanExecute(false, System.Windows.Visibility.Collapsed);

			CloseCommand.CanExecute = true;
			CloseCommand.Text = LocalizedStrings.Dialog_CloseButton;
		}

		/// <summary>
		/// Returns the resource string "InstallDialog_OfflineTroubleshooting_Message".
		/// </summary>
		public override string OperationDescription => LocalizedStrings.InstallDialog_OfflineTroubleshooting_Message;

		/// <summary>
		/// Indicates an anchor in the documentation related to the result of this task.
		/// </summary>
		public override string LearnMoreTopic => "installpkg";

		/// <summary>
		/// Includes the system image header UI describing the description.
		/// </summary>
		public override bool ShowSystemImageHeader => true;
	}
}
