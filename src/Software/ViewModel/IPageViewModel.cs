using NationalInstruments.SystemDiagram.Design;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// Provides the members every page of the software dialogs offers to its dialog.
    /// </summary>
    internal interface IPageViewModel
    {
        /// <summary>
        /// Gets the dialog page being displayed by this view.
        /// </summary>
        SoftwareDialogPage Page { get; }

        /// <summary>
        /// Gets the text to display as the dialog state when page view is hidden MultistageListDialog.
        /// </summary>
        MultistageDialogState DialogStateIfHidden { get; }

        /// <summary>
        /// Gets the operation description to display.
        /// </summary>
        string OperationDescription { get; }

        /// <summary>
        /// Gets a value indicating whether the system image header should be shown.
        /// </summary>
        bool ShowSystemImageHeader { get; }

        /// <summary>
        /// Gets a command that navigates to the previous page in the dialog.
        /// </summary>
        SoftwareDialogCommand NavigateBackCommand { get; }
        
        /// <summary>
        /// Gets a command that navigates to the the next page in the dialog.
        /// </summary>
        SoftwareDialogAsyncCommand NavigateNextCommand { get; }
        
        /// <summary>
        /// Gets a command that cancels the document.
        /// </summary>
        SoftwareDialogCommand CloseCommand { get; }
    }
}
