// Stand-in for the host's ServiceAggregator: an IQueryService over the services attached to it.
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.Core
{
    public class ServiceAggregator : IQueryService
    {
        private readonly List<object> _services = new List<object>();

        /// <summary>Attaches a service.</summary>
        public void AttachService(object service) => _services.Add(service);

        /// <inheritdoc />
        public IEnumerable<T> QueryService<T>() => _services.OfType<T>();
    }
}
