// Stand-in for the host's SystemApiNetworkInterfaceResourceChangeService: keeps a network
// interface's address in step between its resource and the model.
using NationalInstruments.SourceModel;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.SystemApi.SystemManagement
{
    public class SystemApiNetworkInterfaceResourceChangeService
    {
        /// <summary>Copies the interface's address from the resource's bag onto the content.</summary>
        public void UpdateContentFromResource(INetworkHardwareConfigurationBackEnd backEnd, ISystemModelContent content, IDiscoveryResource resource, IDiscoveryModificationContext context)
        {
            context.UpdateSymbolFromBag(backEnd.GetBagForResource(resource), NetworkAttribute.TcpIPv4Address0, DiscoverySymbols.IpAddress, content);
        }

        /// <summary>Writes a changed address into the bag.</summary>
        public void ApplyResourceChangeToBag(ResourceChangeDescriptor changeDescriptor, PropertyBag bag)
        {
            bag.UpdateBagFromChangeDescriptor(NetworkAttribute.TcpIPv4Address0, DiscoverySymbols.IpAddress, changeDescriptor, x => x);
        }
    }
}
