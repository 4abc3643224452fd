using NationalInstruments.Core;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemManagement;
using NationalInstruments.SystemModel;
using NationalInstruments.Remote.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement
{
    internal sealed class NetworkHardwareControllerResourceChangeService :
        ResourceChangeService<INetworkHardwareConfigurationBackEnd>
    {
        /// <summary>
        /// Gets a value indicating whether this service support 'for deployment' changes
        /// of the given change mode.
        /// </summary>
        protected override bool SupportsChangeModeForDeployment(ResourceChangeMode mode)
        {
            // Only editor setting changes are reported as supported for deployment; every other
            // mode returns false.
            return mode == ResourceChangeMode.EditorSetting;
        }

        /// <summary>
        /// Updates the content from any changed properties on the resource.
        /// </summary>
        /// <param name="backEnd">Hardware configuration back-end.</param>
        /// <param name="content">Target content to update.</param>
        /// <param name="resource">Resource to be considered.</param>
        /// <param name="context">Context in which the modification takes place.</param>
        public override void UpdateContentFromResource(INetworkHardwareConfigurationBackEnd backEnd,
                                                       ISystemModelContent content,
                                                       IDiscoveryResource resource,
                                                       IDiscoveryModificationContext context)
        {
            IReadOnlyPropertyBag bag = backEnd.GetBagForResource(resource);
            // Pulls the driver user alias from the resource bag into the hardware alias symbol on
            // the content, the discovery-to-tree half of the alias sync.
            context.UpdateSymbolFromBag(bag, AttributeTag.DriverUserAlias0, DiscoverySymbols.HardwareAlias, content);
        }

        /// <summary>
        /// Called when a resource change is initiated against a resource from this provider.
        /// </summary>
        /// <param name="backEnd">The back end of the provider for which the resource change is being initiated.</param>
        /// <param name="changeDescriptor">Which resource change is being initiated.</param>
        /// <param name="resource">The resource from this provider that will change.</param>
        /// <param name="context">The context for the resource change.</param>
        protected override void ApplyChangeToResourceCore(INetworkHardwareConfigurationBackEnd backEnd,
                                                     ResourceChangeDescriptor changeDescriptor,
                                                     IDiscoveryResource resource,
                                                     IResourceChangeContext context)
        {
            // Writes the hardware alias from the change descriptor back into the driver user alias
            // attribute, the tree-to-hardware half of the sync; the identity selector stores the
            // string unchanged.
            backEnd.GetWritableBagForResource(resource).UpdateBagFromChangeDescriptor<string>(
                AttributeTag.DriverUserAlias0,
                DiscoverySymbols.HardwareAlias,
                changeDescriptor,
                (x) => x);
        }
    }
}
