// Stand-in for the host's HttpServiceLocator: asks a target which port serves a web service. The
// target's answer comes from its stand-in state: the "webServices" object (service key -> port).
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.StandIn;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.Core.Web
{
    public class HttpServiceLocator
    {
        private readonly string _address;

        public HttpServiceLocator(string address)
        {
            _address = address;
        }

        public Task<IReadOnlyDictionary<string, string>> GetServiceDataAsync(string serviceKey, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var target = StandInNetwork.Current.FindSystem(_address);
            if (target == null || target.Value<bool?>("online") == false)
            {
                throw new HttpServiceLocatorException($"The service locator at {_address} did not answer.");
            }
            var data = new Dictionary<string, string>();
            var port = (target["webServices"] as JObject)?[serviceKey];
            if (port != null)
            {
                data["Mapping"] = port.ToString();
            }
            return Task.FromResult<IReadOnlyDictionary<string, string>>(data);
        }
    }
}
