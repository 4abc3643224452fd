/*
 * Registers the services that handle remote controller hardware for system model processes under
 * the two listed namespaces. It registers a System API resource change service, a command content
 * service and an error detector, all keyed to HardwareKind. It also registers two network resource
 * change services, one keyed to network interfaces and one to network controllers. Each Build call
 * creates new service instances.
 */
using System.ComponentModel.Composition;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemManagement;
using NationalInstruments.SystemModel;

namespace NationalInstruments.Remote.SystemManagement
{
    /// <summary>
    /// With the shared policy the container hands out one builder instance, but each Build call
    /// still creates its own services.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ProcessServiceBuilder(
        "http://www.ni.com/SystemDesigner/SystemModel",
        "http://www.ni.com/SystemDesigner/Common/SystemModel")]
    internal sealed class RemoteSystemManagementServiceBuilder : IProcessServiceBuilder
    {
        /// <inheritdoc />
        public void Build(IProcessServiceBuilderHelper helper)
        {
            // The System API attribute handling for the hardware target goes through this
            // instance.
            var systemApiService = new RemoteSystemResourceChangeService();
            // Registers the service to be used for "System API" attributes on the hardware target.
            helper.RegisterSystemApiResourceChangeService<HardwareKind>(systemApiService);
            helper.RegisterService<global::NationalInstruments.SystemDiagram.Design.CommandContentService, HardwareKind>(new SystemDiagram.Design.RemoteControllerCommandContentService());
            helper.RegisterService<ErrorDetector, HardwareKind>(new RemoteSystemControllerErrorChecker());

            // The same service type is registered twice and told apart only by the kind type
            // argument, so adapters and controllers each get their own implementation.
            helper.RegisterService<ResourceChangeService<INetworkHardwareConfigurationBackEnd>,
                NetworkInterfaceKind>(new NetworkHardwareNetworkAdapterResourceChangeService());
            helper.RegisterService<ResourceChangeService<INetworkHardwareConfigurationBackEnd>,
                NetworkControllerKind>(new NetworkHardwareControllerResourceChangeService());
        }
    }
}
