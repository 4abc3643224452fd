// Stand-in for the host's IRemoteSystemOperationStateQuery: asks which remote-system operations are running.
using System.Collections.Generic;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.SystemDiagram.Design
{
    public interface IRemoteSystemOperationStateQuery
    {
        bool IsOperationInProgress(RemoteSystemDialogTypes dialogTypes, RemoteSystemAccessIdentifier identifier);

        bool TryGetInProgressOperation(RemoteSystemDialogTypes dialogType, RemoteSystemAccessIdentifier identifier, out IRemoteSystemDialogStateProvider stateProvider);

        bool TryGetInProgressOperations(out IEnumerable<IRemoteSystemDialogStateProvider> stateProviders);

        void CleanupCompletedOperation(RemoteSystemDialogTypes dialogType, RemoteSystemAccessIdentifier identifier);

        void CleanupCompletedOperations();
    }
}
