// Stand-in for the host's RemoteSystemDialogTypes: the remote-system dialogs, as flags.
using System;

namespace NationalInstruments.SystemDiagram.Design
{
    [Flags]
    public enum RemoteSystemDialogTypes
    {
        None = 0,
        ManageSoftware = 1 << 0,
        FormatDisk = 1 << 1,
        FirmwareUpdate = 1 << 2,
        SetPassword = 1 << 3,
        TechnicalReport = 1 << 5,
        ExportConfiguration = 1 << 6,
        ImportConfiguration = 1 << 7,
        ManageFeeds = 1 << 8,
        Connect = 1 << 9,
    }

    /// <summary>Extensions of <see cref="RemoteSystemDialogTypes"/>.</summary>
    public static class RemoteSystemDialogTypesExtensions
    {
        /// <summary>Gets whether every flag of <paramref name="flags"/> is in <paramref name="types"/>.</summary>
        public static bool Includes(this RemoteSystemDialogTypes types, RemoteSystemDialogTypes flags) => (types & flags) == flags;
    }
}
