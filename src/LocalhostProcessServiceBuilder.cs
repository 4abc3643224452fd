/*
 * Registers a LocalhostResourceChangeService as the HardwareKind resource change service whenever
 * process services are built for the system model namespace.
 */
using System.ComponentModel.Composition;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemModel;

namespace NationalInstruments.Remote.SystemManagement
{
    [ProcessServiceBuilder("http://www.ni.com/SystemDesigner/SystemModel")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class LocalhostProcessServiceBuilder : IProcessServiceBuilder
    {
        public void Build(IProcessServiceBuilderHelper helper)
        {
            // A new service instance is created on each Build call rather than shared.
            var service = new LocalhostResourceChangeService();
            SystemApiKindServiceUtilities.RegisterSystemApiResourceChangeService<HardwareKind>(helper, service);
        }
    }
}
