// Stand-in for the host's IRemoteSystemDialogStateProvider: the state behind a remote-system dialog.
using System;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.SystemDiagram.Design
{
    public interface IRemoteSystemDialogStateProvider : IDisposable
    {
        /// <summary>Gets the dialog's operation as it stands.</summary>
        MultistageDialogOperation Operation { get; }

        /// <summary>Gets the kind of dialog.</summary>
        RemoteSystemDialogTypes DialogType { get; }

        /// <summary>Gets the system the dialog works on.</summary>
        RemoteSystemAccessIdentifier SystemIdentifier { get; }

        /// <summary>Gets the name of the system the dialog works on.</summary>
        string SystemName { get; }
    }
}
