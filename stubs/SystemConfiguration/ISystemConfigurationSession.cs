// Stand-in for the host's ISystemConfigurationSession: a logged-in session to one system. Internal,
// because it hands out this plug-in's internal SoftwareOperationResult and TargetEventArgs.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using NationalInstruments.Remote.SystemManagement.Software;

namespace NationalInstruments.SystemConfiguration
{
    internal interface ISystemConfigurationSession : IDisposable
    {
        string IpAddress { get; }

        string Hostname { get; }

        int ProductId { get; }

        string ProductName { get; }

        string SerialNumber { get; }

        string SystemComment { get; }

        string DeviceClass { get; }

        string VendorName { get; }

        string OperatingSystemArchitecture { get; }

        string SaltMinionId { get; }

        bool SupportsLegacyInstallation { get; }

        SoftwareFeedManager SoftwareFeedManager { get; }

        /// <summary>Raised while a long operation (install, format) runs on the system.</summary>
        event EventHandler<TargetEventArgs> OperationUpdateReceived;

        /// <summary>Gets the installed system image, or null when the system has none.</summary>
        Task<SoftwareComponent> GetInstalledSystemImageAsync();

        Task<IEnumerable<SoftwareComponent>> GetInstalledSoftwareComponentsAsync(ComponentTypeFilter filter = ComponentTypeFilter.All);

        Task<IEnumerable<SoftwareComponent>> GetRepositorySystemImagesAsync();

        Task<IEnumerable<SoftwareComponent>> GetRepositoryLegacyStartupComponentsAsync();

        Task<IEnumerable<SoftwareComponent>> GetRepositoryLegacySoftwareSetsAsync();

        /// <summary>Gets the packages (all versions) that the system's enabled feeds offer.</summary>
        Task<IEnumerable<SoftwareComponent>> GetRepositorySoftwareComponentsAsync();

        Task ChangeAdministratorPasswordAsync(string newPassword);

        /// <summary>Erases the system's disk and leaves it with no software and a blank password.</summary>
        Task FormatAsync(NetworkInterfaceSettings settings);

        /// <summary>Formats the system and installs the given system image from its feeds.</summary>
        Task FormatAsync(NetworkInterfaceSettings settings, string systemImageId, string systemImageVersion);

        Task<SoftwareOperationResult> CanInstallUninstallComponentsAsync(IEnumerable<SoftwareComponent> componentsToInstall, string[] componentIdsToUninstall, bool autoSelectRecommends);

        Task InstallUninstallComponentsAsync(IEnumerable<SoftwareComponent> componentsToInstall, string[] componentIdsToUninstall, bool autoSelectRecommends);

        Task UninstallAllAsync();

        Task EnableSshAsync();

        /// <summary>Installs the firmware in the given file on the system.</summary>
        Task UpdateFirmwareAsync(string firmwareFilePath);

        /// <summary>Writes a technical report of the system to a .zip or .html file.</summary>
        Task GenerateSystemReportAsync(ReportType reportType, string filePath, bool systemLocked);
    }
}
