// Stand-in for the host's local hardware manager: one network resource per "online" target of the
// stand-in network, with the target's "system" bag. A refresh reads the network again and reports
// what was added, removed or changed.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.StandIn;
using NationalInstruments.SystemsManagement;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.SystemApi.SystemManagement
{
    [Export(typeof(IReadOnlyLocalHardwareManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class LocalHardwareManager : IReadOnlyLocalHardwareManager
    {
        private List<SystemApiResource> _resources = ReadResources();

        public IEnumerable<SystemApiResource> Resources => _resources;

        public event EventHandler<HardwareManagerUpdateEventArgs> ResourcesUpdated;

        public Task RefreshAllAsync(bool forceRefresh)
        {
            var old = _resources.ToDictionary(r => r.ResourceId);
            var current = ReadResources();
            var added = current.Where(r => !old.ContainsKey(r.ResourceId)).ToList();
            var removed = _resources.Where(r => current.All(c => c.ResourceId != r.ResourceId)).ToList();
            var changed = current.Where(r => old.TryGetValue(r.ResourceId, out var before) && !SameValues(before.Bag, r.Bag)).ToList();
            _resources = current;
            ResourcesUpdated?.Invoke(this, new HardwareManagerUpdateEventArgs(added, removed, changed));
            return Task.CompletedTask;
        }

        private static bool SameValues(PropertyBag left, PropertyBag right) =>
            left.Count() == right.Count() && left.All(p => right.ContainsProperty(p.Key) && Equals(right[p.Key], p.Value));

        private static List<SystemApiResource> ReadResources()
        {
            var network = StandInNetwork.Current;
            lock (network.Lock)
            {
                return network.Systems.Where(s => (bool?)s["online"] ?? false).Select(ToResource).ToList();
            }
        }

        /// <summary>The target's "system" bag as the systems-management stand-in builds it, marked as a network target.</summary>
        private static SystemApiResource ToResource(JObject system)
        {
            var bag = SystemsManager.Bags(system).First(b => b.ResourceUri == "system").Bag;
            bag[AttributeTag.DriverProgName0] = "network";
            bag[AttributeTag.TcpAddrIP0] = (string)(system["ipAddresses"] as JArray)?.FirstOrDefault() ?? string.Empty;
            return new SystemApiResource((string)system["id"], bag);
        }
    }
}
