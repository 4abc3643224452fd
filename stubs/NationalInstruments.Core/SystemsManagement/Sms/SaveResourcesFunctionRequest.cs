// Stand-in for the host's SaveResourcesFunctionRequest: writes the changed attributes of resources,
// with arguments [functionName, argsJson, options].
using System.Collections.Generic;
using NationalInstruments.StandIn;
using NationalInstruments.SystemApi;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.SystemsManagement.Sms
{
    public class SaveResourcesFunctionRequest : StandInFunctionRequest
    {
        public const string FunctionName = "sysapi.save_resources";

        public SaveResourcesFunctionRequest(IEnumerable<PropertyBagWithResourceUri> resources)
            : base(FunctionName, FunctionName, PropertyBagJson.ToJson(resources, changedOnly: true).ToString(Formatting.None), new JObject())
        {
        }
    }
}
