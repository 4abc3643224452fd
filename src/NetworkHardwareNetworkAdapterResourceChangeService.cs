using NationalInstruments.SourceModel;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemManagement;
using System.Linq;

namespace NationalInstruments.Remote.SystemManagement
{
    /// <summary>
    /// Resource change service for <see cref="T:NationalInstruments.SystemConfiguration.NetworkHardware.NetworkAdapter"/>.
    /// </summary>
    internal class NetworkHardwareNetworkAdapterResourceChangeService : ResourceChangeService<INetworkHardwareConfigurationBackEnd>
    {
        /// <summary>
        /// Delegates requests to the SystemApi resource change service.
        /// </summary>
        private readonly SystemApiNetworkInterfaceResourceChangeService _systemApiService;

        /// <summary>
        /// Creates the service.
        /// </summary>
        public NetworkHardwareNetworkAdapterResourceChangeService()
        {
            // One shared instance serves every call, so all behaviour for network adapters comes
            // from the SystemApi network interface service.
            _systemApiService = new SystemApiNetworkInterfaceResourceChangeService();
        }

        /// <summary>
        /// Indicates whether the change mode is supported.
        /// </summary>
        /// <param name="mode">Mode to check.</param>
        /// <returns>Whether the mode is supported.</returns>
        protected override bool SupportsChangeModeForDeployment(ResourceChangeMode mode)
        {
            // Only property diffs are accepted for deployment; any other change mode is reported
            // as unsupported.
            return mode == ResourceChangeMode.DiffProperties;
        }

        /// <summary>
        /// Updates model content from a resource.
        /// </summary>
        /// <param name="backEnd">Back end providing access to system resources.</param>
        /// <param name="content">Content to update.</param>
        /// <param name="resource">Resource to update from.</param>
        /// <param name="context">Context providing access to model services.</param>
        public override void UpdateContentFromResource(INetworkHardwareConfigurationBackEnd backEnd, ISystemModelContent content, IDiscoveryResource resource, IDiscoveryModificationContext context)
        {
            // The adapter model is filled by the same logic as a SystemApi network interface, so
            // both stay in step from a single implementation.
            _systemApiService.UpdateContentFromResource(backEnd, content, resource, context);
        }

        /// <summary>
        /// Applies a resource change to the corresponding resource.
        /// </summary>
        /// <param name="backEnd">Back end providing access to system resources.</param>
        /// <param name="changeDescriptor">Descriptor containing the change to apply.</param>
        /// <param name="resource">Resource to act on.</param>
        /// <param name="context">Context providing access to model services and the source model.</param>
        protected override void ApplyChangeToResourceCore(INetworkHardwareConfigurationBackEnd backEnd, ResourceChangeDescriptor changeDescriptor, IDiscoveryResource resource, IResourceChangeContext context)
        {
            // Changes are written to the back end's writable bag for this resource rather than
            // straight to the device; the context is not used here.
            var bag = backEnd.GetWritableBagForResource(resource);
            // The descriptor's changes are applied onto that bag by the shared service, which
            // keeps the mapping from model properties to settings in one place.
            _systemApiService.ApplyResourceChangeToBag(changeDescriptor, bag);
        }
    }
}
