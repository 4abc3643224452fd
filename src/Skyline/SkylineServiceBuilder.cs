using NationalInstruments.SourceModel;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemManagement;
using System.ComponentModel.Composition;

namespace NationalInstruments.Remote.SystemManagement.Skyline
{
    /// <summary>
    /// Builds services for both system model namespaces.
    /// </summary>
    [ProcessServiceBuilder("http://www.ni.com/SystemDesigner/SystemModel", "http://www.ni.com/SystemDesigner/Common/SystemModel")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class SkylineServiceBuilder : IProcessServiceBuilder
    {
        public void Build(IProcessServiceBuilderHelper helper)
        {
            // SystemApi Resource Change service setup.
            // The resource change service handles hardware content; the blank password checker is
            // registered as an error detector for the same kind.
            helper.RegisterSystemApiResourceChangeService<SystemModel.HardwareKind>(new SkylineResourceChangeService());

            helper.RegisterService<ErrorDetector, SystemModel.HardwareKind>(new TargetHasBlankPasswordChecker());
            // Network interface content gets its own network adapter change service.
            helper.RegisterService<ResourceChangeService<INetworkHardwareConfigurationBackEnd>, SystemModel.NetworkInterfaceKind>(new NetworkHardwareNetworkAdapterResourceChangeService());
        }
    }
}
