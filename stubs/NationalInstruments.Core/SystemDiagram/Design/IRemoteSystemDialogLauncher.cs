// Stand-in for the host's IRemoteSystemDialogLauncher: opens the remote-system dialogs.
using System.Threading.Tasks;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.SystemDiagram.Design
{
    public interface IRemoteSystemDialogLauncher
    {
        Task<MultistageDialogOperation> LaunchManageSoftwareDialogAsync(IRemoteSystemAccessInformation accessInformation, ManageSoftwareDialogOptions options);

        Task<MultistageDialogOperation> ShowHiddenManageSoftwareDialogAsync(RemoteSystemAccessIdentifier identifier);

        Task<MultistageDialogOperation> LaunchFormatDiskDialogAsync(IRemoteSystemAccessInformation accessInformation);

        Task<MultistageDialogOperation> ShowHiddenFormatDiskDialogAsync(RemoteSystemAccessIdentifier identifier);

        Task<MultistageDialogOperation> LaunchSetPasswordDialogAsync(IRemoteSystemAccessInformation accessInformation, SetPasswordDialogOptions options);

        Task<MultistageDialogOperation> LaunchGenerateReportDialogAsync(IRemoteSystemAccessInformation accessInformation);

        Task<MultistageDialogOperation> LaunchExportConfigurationDialogAsync(IRemoteSystemAccessInformation accessInformation, ExportImportConfigurationDialogOptions options);

        Task<MultistageDialogOperation> LaunchImportConfigurationDialogAsync(IRemoteSystemAccessInformation accessInformation, ExportImportConfigurationDialogOptions options);

        Task<MultistageDialogOperation> LaunchManageFeedsDialogAsync(IRemoteSystemAccessInformation accessInformation);

        Task<MultistageDialogOperation> LaunchFirmwareUpdateDialogAsync(IRemoteSystemAccessInformation accessInformation, FirmwareCommandContentModel firmwareModel);

        Task<MultistageDialogOperation> ShowHiddenFirmwareUpdateDialogAsync(RemoteSystemAccessIdentifier identifier);
    }
}
