// Stand-in for the host's INetworkHardwareConfigurationBackEnd: the back end of one networked
// device's configuration, with the device's content in the model and a bag per resource.
using NationalInstruments.SourceModel;

namespace NationalInstruments.SystemApi.SystemManagement
{
    public interface INetworkHardwareConfigurationBackEnd
    {
        /// <summary>Gets the device's content in the model.</summary>
        ISystemModelContent DeviceContent { get; }

        /// <summary>Gets the bag of the resource; null when the back end has none.</summary>
        IReadOnlyPropertyBag GetBagForResource(IDiscoveryResource resource);

        /// <summary>Gets the bag of the resource that changes are written to.</summary>
        PropertyBag GetWritableBagForResource(IDiscoveryResource resource);
    }
}
