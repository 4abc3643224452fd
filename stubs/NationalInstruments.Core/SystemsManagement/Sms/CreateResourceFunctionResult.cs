// Stand-in for the host's CreateResourceFunctionResult: the status and the created resource.
using System.Collections.Generic;
using NationalInstruments.StandIn;
using NationalInstruments.SystemApi;

namespace NationalInstruments.SystemsManagement.Sms
{
    public class CreateResourceFunctionResult : SmsFunctionResult
    {
        public CreateResourceFunctionResult(FunctionResult result)
            : base(result)
        {
            Resources = PropertyBagJson.ResourcesFromJson(ReturnData["resources"]);
        }

        public IEnumerable<PropertyBagWithResourceUri> Resources { get; }
    }
}
