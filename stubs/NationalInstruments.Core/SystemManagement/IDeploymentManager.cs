// Stand-in for the host's IDeploymentManager: deploys changes of model content to the system it
// stands for. The stand-in applies a change to the system resource of the target through the System
// API change services the process service builders register for the content's kind, and keeps the
// changed attributes in the target's "resources" entry "system" of the stand-in network.
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.SourceModel;
using NationalInstruments.StandIn;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemsManagement;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.SystemManagement
{
    public interface IDeploymentManager
    {
        Task<DeploymentResult> DeployResourceChangesAsync(string persistentSystemId, ResourceChangeDescriptor changeDescriptor, ResourceDependencyMode dependencyMode);
    }

    /// <summary>What happens to the resources that depend on the changed one.</summary>
    public enum ResourceDependencyMode
    {
        Move,
    }

    [Export(typeof(IDeploymentManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class DeploymentManager : IDeploymentManager
    {
        private readonly IEnumerable<IProcessServiceBuilder> _builders;

        [ImportingConstructor]
        public DeploymentManager([ImportMany] IEnumerable<IProcessServiceBuilder> builders)
        {
            _builders = builders;
        }

        public Task<DeploymentResult> DeployResourceChangesAsync(string persistentSystemId, ResourceChangeDescriptor changeDescriptor, ResourceDependencyMode dependencyMode)
        {
            var helper = new ProcessServiceBuilderHelper();
            foreach (var builder in _builders)
            {
                builder.Build(helper);
            }
            var network = StandInNetwork.Current;
            lock (network.Lock)
            {
                var target = network.FindSystem(persistentSystemId);
                if (target == null)
                {
                    return Task.FromResult(new DeploymentResult(-1, $"The system {persistentSystemId} is not on the network."));
                }
                var backEnd = new StandInSystemApiBackEnd(target, changeDescriptor.Content);
                var system = (SystemApiResource)backEnd.SystemResource;
                var applied = helper.GetServices<SystemApiResourceChangeService>(changeDescriptor.Content.Kind)
                    .Select(s => s.ApplyChangeToResource(backEnd, changeDescriptor, system, null)).ToList();
                if (!applied.Contains(true))
                {
                    return Task.FromResult(new DeploymentResult(-1, $"No change service takes changes in {changeDescriptor.Mode} mode."));
                }
                var changed = PropertyBagJson.ToJson(system.Bag, system.Bag.ChangedTags.ToList());
                var entry = SystemsManager.ResourceEntry(target, "system", true);
                ((JObject)(entry["properties"] ??= new JObject())).Merge(changed);
                return Task.FromResult(new DeploymentResult(0, "Deployed " + string.Join(", ", changed.Properties().Select(p => $"{p.Name}={p.Value}"))));
            }
        }
    }
}
