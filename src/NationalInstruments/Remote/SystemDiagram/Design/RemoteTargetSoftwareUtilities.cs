/*
 * Describes two real-time runtime packages for LinuxRT targets, one required with a minimum
 * version and one marked not required. RegisterRealTimeRequiredSoftwareService builds a
 * SimpleRequiredSoftwareService from both packages and registers it as the RequiredSoftwareService
 * for process kind T.
 */
using System.Runtime.CompilerServices;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.SystemDiagram.SourceModel;
using NationalInstruments.SystemManagement;
using NationalInstruments.Restricted.Remote.Resources;

namespace NationalInstruments.Remote.SystemDiagram.Design
{
    /// <summary>
    /// Provides utilities for system targets' software.
    /// </summary>
    public static class RemoteTargetSoftwareUtilities
    {
        /// <summary>
        /// Marked required, with a minimum version check, and limited to LinuxRT.
        /// </summary>
        internal static readonly HardwareDriverPackageInfo NxgRealTimeSoftwarePackageForLinux = HardwareDriverPackageInfo.CreateBuilder("ni-labview-nxg-realtime", LocalizedStrings.NxgRealTimeRuntimePackageName)
            .AsRequired()
            .WithMinimumRequiredVersion("20.1.9")
            .WithSupportedPlatforms(PlatformSupportType.LinuxRT)
            .Build();

        /// <summary>
        /// AsRequired(false) marks this package as not required, and it has no minimum version.
        /// </summary>
        internal static readonly HardwareDriverPackageInfo CurrentRealTimeSoftwarePackageForLinux = HardwareDriverPackageInfo.CreateBuilder("ni-labview-realtime", LocalizedStrings.CurrentRealTimeRuntimePackageName)
            .AsRequired(false)
            .WithSupportedPlatforms(PlatformSupportType.LinuxRT)
            .Build();
        /// <summary>
        /// Registers a service that can be used to determine which software should be installed on a target connected by Real-Time Process.
        /// </summary>
        public static void RegisterRealTimeRequiredSoftwareService<T>
            (IProcessServiceBuilderHelper helper) where T : ProcessKind
        {
            // A new service instance is made on each call, so each registered process kind gets
            // its own instance sharing the same two package descriptions.
            var service = new SimpleRequiredSoftwareService(NxgRealTimeSoftwarePackageForLinux, CurrentRealTimeSoftwarePackageForLinux);
            helper.RegisterService<RequiredSoftwareService, T>(service);
        }
    }
}
