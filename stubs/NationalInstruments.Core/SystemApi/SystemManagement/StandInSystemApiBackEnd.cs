// Stand-in for the host's System API back end of one system (a target of the stand-in network or
// "thisComputer"): its resources are the bags the systems-management stand-in builds for it, its
// failed experts come from the key "failedExperts" [{displayName, productVersion}], its platform is
// the host's (DiscoveryUtilities), and its installed software comes from a query through an
// ILocalSoftwarePackageAccessor. It serves the System API and the network configuration services, and
// deploys the attributes written to its bags to the system.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.PackageManagement;
using NationalInstruments.SourceModel;
using NationalInstruments.StandIn;
using NationalInstruments.SystemApi.Hardware;
using NationalInstruments.SystemManagement;
using NationalInstruments.SystemsManagement;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.SystemApi.SystemManagement
{
    public sealed class StandInSystemApiBackEnd : ISystemApiBackEnd, IDiscoveryBackEnd, INetworkHardwareConfigurationBackEnd
    {
        private readonly JObject _system;
        private InstalledSoftwareQueryStatus _softwareQueryStatus = InstalledSoftwareQueryStatus.NotExecuted;
        private IReadOnlyDictionary<string, Package> _installedSoftware = new Dictionary<string, Package>();

        public StandInSystemApiBackEnd(JObject system, ISystemModelContent deviceContent)
        {
            _system = system;
            DeviceContent = deviceContent;
            Resources = SystemsManager.Bags(system).Select(b => new SystemApiResource(b.ResourceUri, b.Bag)).ToList();
        }

        public IReadOnlyList<SystemApiResource> Resources { get; }

        public IDiscoveryResource SystemResource => Resources.First(r => r.ResourceId == "system");

        public ISystemModelContent DeviceContent { get; }

        public IEnumerable<ExpertDetails> FailedExperts =>
            (_system["failedExperts"] as JArray ?? new JArray()).Select(e => new ExpertDetails((string)e["displayName"], (string)e["productVersion"]));

        public PlatformSupportType PlatformType => DiscoveryUtilities.GetPlatformType(null, (string)_system["id"]);

        /// <summary>Queries the installed software, as the host does before publishing it.</summary>
        public async Task QueryInstalledSoftwareAsync(ILocalSoftwarePackageAccessor accessor)
        {
            var (status, packages) = await accessor.GetInstalledSoftwarePackagesAsync();
            _softwareQueryStatus = status;
            _installedSoftware = packages.ToDictionary(p => p.Name);
        }

        public InstalledSoftwareQueryStatus GetInstalledSoftwareQueryResult(out IReadOnlyDictionary<string, Package> installedSoftware)
        {
            installedSoftware = _installedSoftware;
            return _softwareQueryStatus;
        }

        public T ResolveResourceToData<T>(IDiscoveryResource resource)
            where T : class => resource as T;

        public IReadOnlyPropertyBag GetBagForResource(IDiscoveryResource resource) => (resource as SystemApiResource)?.Bag;

        public PropertyBag GetWritableBagForResource(IDiscoveryResource resource) => ((SystemApiResource)resource).Bag;

        /// <summary>Deploys the attributes written to the resources' bags to the system, as the host does after a change.</summary>
        public void DeployChanges()
        {
            lock (StandInNetwork.Current.Lock)
            {
                SystemsManager.Save(_system, PropertyBagJson.ToJson(Resources.Select(r => new PropertyBagWithResourceUri(r.Bag, r.ResourceId)), changedOnly: true));
            }
        }
    }
}
