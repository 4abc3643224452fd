using System.Threading.Tasks;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// Interface to indicate a user requested to leave this page.
    /// </summary>
    internal interface IPageNavigator
        : IHelpTopicProvider
    {
        /// <summary>
        /// Request that a dialog page should be displayed by the host.
        /// </summary>
        /// <param name="pageViewModel"> The view model to display on the new page. </param>
        void SetActiveViewModel(IPageViewModel pageViewModel);

        /// <summary>
        /// Request that a progress page should be displayed by the host.
        /// </summary>
        /// <param name="message"> An informational message to display alongside the progress bar. </param>
        /// <param name="canHideDialog">
        /// Whether the hosting dialog should allow hiding the dialog while displaying this message.
        /// </param>
        void ShowProgress(string message, bool canHideDialog = false);

        /// <summary>
        /// Request that a progress page should be displayed by the host.
        /// </summary>
        /// <param name="message"> An informational message to display alongside the progress bar. </param>
        /// <param name="operationDescription"> A description of the operation in progress. </param>
        /// <param name="canHideDialog">
        /// Whether the hosting dialog should allow hiding the dialog while displaying this message.
        /// </param>
        /// <param name="percentComplete"> A progress percentage completed so far. </param>
        /// <param name="showAnimatedEllipsis"> Whether to show an animated ellipsis on the progress bar. </param>
        void ShowProgress(string message, string operationDescription, bool canHideDialog = false, int percentComplete = 0, bool showAnimatedEllipsis = false);

        /// <summary>
        /// Requests that the dialog host remove this view model from the collection and apply any new changes.
        /// </summary>
        /// <param name="succeeded">
        /// <see langword="true"/> if the dialog should commit any results; <see langword="false"/> if the dialog is being cancelled.
        /// </param>
        void RequestClose(bool succeeded);

        /// <summary>
        /// Displays a message box synchronously and returns a Task signaling when it closes.
        /// </summary>
        /// <param name="message"> The string to display in the message box. </param>
        Task ShowMessageBoxAsync(string message);
    }
}
