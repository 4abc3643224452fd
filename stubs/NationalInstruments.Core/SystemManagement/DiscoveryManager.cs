// Stand-in for the host's discovery manager: keeps the back ends of the systems it discovered. The
// example adds the back ends it initializes (AddBackEndService); a HardwareManager is kept for every
// system of the stand-in network.
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.StandIn;
using NationalInstruments.SystemApi.SystemManagement;

namespace NationalInstruments.SystemManagement
{
    [Export(typeof(IDiscoveryManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class DiscoveryManager : IDiscoveryManager
    {
        private readonly Dictionary<string, List<object>> _backEndServices = new Dictionary<string, List<object>>();

        /// <summary>Adds a back-end service of the system.</summary>
        public void AddBackEndService(string persistentSystemId, object service)
        {
            lock (_backEndServices)
            {
                if (!_backEndServices.TryGetValue(persistentSystemId, out var services))
                {
                    _backEndServices[persistentSystemId] = services = new List<object>();
                }
                services.Add(service);
            }
        }

        /// <summary>Gets the back-end services of the system.</summary>
        public IEnumerable<object> GetBackEndServices(string persistentSystemId)
        {
            List<object> services;
            lock (_backEndServices)
            {
                services = _backEndServices.TryGetValue(persistentSystemId ?? string.Empty, out var added) ? added.ToList() : new List<object>();
            }
            if (StandInNetwork.Current.FindSystem(persistentSystemId) != null)
            {
                services.Add(new HardwareManager(persistentSystemId));
            }
            return services;
        }

        public Task RefreshSystemAsync(string persistentSystemId)
        {
            return Task.WhenAll(GetBackEndServices(persistentSystemId).OfType<SystemApiDiscoveryBackEndBase>().Select(b => b.RefreshAsync()));
        }
    }
}
