// Stand-in for the host's PopulateOrRefreshFunctionResult: the bags a populate function read.
using System.Collections.Generic;
using NationalInstruments.StandIn;
using NationalInstruments.SystemApi;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.SystemsManagement.Sms
{
    public class PopulateOrRefreshFunctionResult : FunctionResult
    {
        public PopulateOrRefreshFunctionResult(ErrorCode statusCode, bool success, int? functionsRun, IEnumerable<PropertyBagWithResourceUri> resources)
            : base(success, statusCode, null)
        {
            Resources = resources;
        }

        public IEnumerable<PropertyBagWithResourceUri> Resources { get; }

        /// <summary>Reads the bags from the return data of a populate function.</summary>
        public static PopulateOrRefreshFunctionResult GetSpecificResult(FunctionResult result)
        {
            var resources = PropertyBagJson.ResourcesFromJson(JToken.Parse(result.SerializedReturnData));
            return new PopulateOrRefreshFunctionResult(result.StatusCode, result.Success, 1, resources);
        }
    }
}
