using System;
using NationalInstruments.Remote.SystemDiagram.Design;
using NationalInstruments.SystemDiagram.Design;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    /// <summary>
    /// Shows the dialog of one state provider, as often as the launcher asks, and reports the
    /// operation the dialog ended with.
    /// </summary>
    internal class RemoteSystemDialogPresenter
    {
        private readonly Action _showDialog;

        /// <summary>
        /// Creates a presenter.
        /// </summary>
        /// <param name="stateProvider">The state behind the dialog; it outlives every window shown.</param>
        /// <param name="showDialog">Builds a new window over the state provider and shows it modally.</param>
        public RemoteSystemDialogPresenter(IRemoteSystemDialogStateProvider stateProvider, Action showDialog)
        {
            StateProvider = stateProvider;
            _showDialog = showDialog;
        }

        /// <summary>
        /// The state behind the dialog.
        /// </summary>
        public IRemoteSystemDialogStateProvider StateProvider { get; }

        /// <summary>
        /// The kind of dialog, as the state provider reports it.
        /// </summary>
        public RemoteSystemDialogTypes DialogType => StateProvider.DialogType;

        /// <summary>
        /// Shows a new window modally. A closed window cannot be shown again, so a hidden dialog
        /// that is shown again gets a new window over the same state provider.
        /// </summary>
        /// <returns>The state provider's operation, or a Cancelled operation when a dialog that can
        /// be hidden was closed while its operation still runs.</returns>
        public MultistageDialogOperation ShowModal()
        {
            _showDialog();
            var operation = StateProvider.Operation;
            if (RemoteSystemDialogLauncher.DialogTypesThatCanBeHidden.Includes(DialogType)
                && operation.State == MultistageDialogState.InProgress)
            {
                return new MultistageDialogOperation(MultistageDialogState.Cancelled);
            }

            return operation;
        }
    }
}
