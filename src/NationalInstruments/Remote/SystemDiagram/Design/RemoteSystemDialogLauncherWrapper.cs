using NationalInstruments.Composition;
using NationalInstruments.Core;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemDiagram.Design
{
    /// <summary>
    /// Puts a remote-system dialog where the user can reach it from a document, as the host's alert
    /// of the dialog type.
    /// </summary>
    internal sealed class RemoteSystemDialogLauncherWrapper
    {
        private readonly RemoteSystemDialogTypes _dialogType;

        private RemoteSystemDialogLauncherWrapper(RemoteSystemDialogTypes dialogType)
        {
            _dialogType = dialogType;
        }

        /// <summary>
        /// Wraps the dialog of the given type.
        /// </summary>
        /// <param name="host">The composition host.</param>
        /// <param name="dialogType">The dialog.</param>
        /// <param name="accessInformation">The system; null when the user picks it in the dialog.</param>
        /// <param name="options">The dialog's options; null when it takes none.</param>
        public static RemoteSystemDialogLauncherWrapper Create(ICompositionHost host, RemoteSystemDialogTypes dialogType, IRemoteSystemAccessInformation accessInformation, IQueryService options)
        {
            return new RemoteSystemDialogLauncherWrapper(dialogType);
        }

        /// <summary>
        /// Adds the alert of the dialog to a new document; a document shows each alert once.
        /// </summary>
        public void AddExistingAlertToNewDocument(DefinitionDocument document)
        {
            var alertId = "RemoteSystemDialog." + _dialogType;
            if (!document.Alerts.Contains(alertId))
            {
                document.Alerts.Add(alertId);
            }
        }
    }
}
