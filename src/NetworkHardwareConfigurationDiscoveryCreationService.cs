using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using NationalInstruments.Composition;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemManagement.Catalog;
using NationalInstruments.SystemManagement;
using NationalInstruments.SystemModel;
using NationalInstruments.Remote.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement
{
    /// <summary>
    /// Class used to create content and associate it with discovery resources.
    /// </summary>
    /// <remarks>
    /// System manager is responsible for discovery, which there are several different ways to discover,
    /// but most people will use the solutions explorer to set/create a target.
    /// This class is how we customize how it will appear in the tree.
    /// </remarks>
    [Export(typeof(IDiscoveryCreationService<INetworkHardwareConfigurationBackEnd>))]
    [ExportMetadata("SupportedTags", new string[] { })]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class NetworkHardwareConfigurationDiscoveryCreationService :
        IDiscoveryCreationService<INetworkHardwareConfigurationBackEnd>
    {
        /// <summary>
        /// Gets the tags supported by this service instance.
        /// </summary>
        public IEnumerable<string> SupportedTags => Enumerable.Empty<string>();

        /// <summary>
        /// Creates content for the given resource, or associates the resource
        /// with existing content.
        /// </summary>
        public void CreateContentForResource(
            INetworkHardwareConfigurationBackEnd backEnd,
            IDiscoveryResource resource,
            IDiscoveryCreationContext context)
        {
            // Device content hasn't been rooted yet.
            if (!backEnd.DeviceContent.IsRooted())
            {
                // Discovery results are ignored until the device content is in a rooted tree, so
                // nothing is associated with or created under content that has no place in the
                // tree yet.
                return;
            }
            IReadOnlyPropertyBag bag = backEnd.GetBagForResource(resource);
            // A resource the back end has no bag for is skipped without creating or associating
            // anything.
            if (bag != null)
            {
                string discoveryAddressItemUniqueName = bag.GetDiscoveryAddressItemUniqueName();

                // The network interface service is checked first, so a bag that has both services
                // is handled only as a network adapter.
                if (bag.HasService(ServiceType.NetworkInterface))
                {
                    AssociateNetworkAdapter(backEnd, context, resource, discoveryAddressItemUniqueName);
                }
                else if (bag.HasService(ServiceType.SystemInterface))
                {
                    AssociateSystemController(backEnd, context, resource, discoveryAddressItemUniqueName);
                }
            }
        }

        private void AssociateNetworkAdapter(INetworkHardwareConfigurationBackEnd backEnd,
                                              IDiscoveryCreationContext context,
                                              IDiscoveryResource adapterResource,
                                              string itemName)
        {
            var ethernetProcessor = FindFirstDeviceDescendant<EthernetConnectorKind>(backEnd);
            // With no ethernet connector processor in the device content there is nowhere to
            // attach an adapter, so the resource is left unassociated.
            if (ethernetProcessor == null) { return; }
            // See if a network interface content exists that hasn't been used yet
            var interfaceContent = ethernetProcessor.SelfAndDescendantContent.OfKind<NetworkInterfaceKind>().FirstOrDefault(x => !context.IsContentAssociated(x));
            if (interfaceContent != null)
            {
                context.AssociateResourceWithExistingContent(adapterResource, interfaceContent, itemName);
            }
            else
            {
                // When every existing interface is already taken, a new network interface item is
                // created as a child of the ethernet processor.
                context.CreateContentForResource(adapterResource, NetworkInterfaceCatalogItem.Name, itemName, ethernetProcessor);
            }

        }

        private void AssociateSystemController(INetworkHardwareConfigurationBackEnd backEnd,
                                              IDiscoveryCreationContext context,
                                              IDiscoveryResource systemResource,
                                              string itemName)
        {
            var systemProcessor = FindFirstDeviceDescendant<NetworkControllerKind>(backEnd);
            // Without a network controller processor the system resource is left unassociated; no
            // content is created for it.
            if (systemProcessor == null) { return; }

            // The system controller is always bound to the existing processor, never to newly
            // created content.
            context.AssociateResourceWithExistingContent(systemResource, systemProcessor, itemName);
        }

        // Returns the first process of kind T in the device content, or null when none exists; the
        // device content itself counts as a candidate.
        private IProcess FindFirstDeviceDescendant<T>(INetworkHardwareConfigurationBackEnd backEnd) where T : ProcessKind
        {
            return backEnd.DeviceContent
                .SelfAndDescendantContent
                .OfType<IProcess>()
                .OfKind<T>()
                .FirstOrDefault();
        }

    }
}
