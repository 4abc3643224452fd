// Stand-in helper: a function request with JSON-array arguments, used by the stand-in SMS requests.
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.SystemsManagement.Sms
{
    public class StandInFunctionRequest : IFunctionRequest, IFunctionArgs
    {
        public StandInFunctionRequest(string name, params object[] arguments)
        {
            Name = name;
            SerializedArgs = new JArray(arguments.Select(a => a is JToken token ? token : a == null ? JValue.CreateNull() : JToken.FromObject(a))).ToString(Formatting.None);
        }

        public string Name { get; }

        public IFunctionArgs Arguments => this;

        public string SerializedArgs { get; }
    }
}
