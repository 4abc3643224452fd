/*
 * Exports a remote system filter that matches NI-Linux x64 systems reported as VMware or
 * VirtualBox machines.
 */
using System.ComponentModel.Composition;

using NationalInstruments.Core;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement.Skyline
{
    /// <summary>
    /// Filters out the virtual environments.
    /// </summary>
    [ExportRemoteSystemFilter("", new[] { "NI-Linux x64" }, false)]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    internal class VirtualMachineRemoteSystemFilter : IRemoteSystemFilter
    {
        public bool SupportsSystem(IRemoteSystem system)
        {
            // The architecture must match exactly, and then either name suffices. For example,
            // vendor "VMware, Inc." with any product name returns true.
            return system.OperatingSystemArchitecture == "NI-Linux x64"
                && (system.VendorName == "VMware, Inc." || system.ProductName == "VirtualBox");
        }
    }
}
