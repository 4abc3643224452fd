// Stand-in for the host's PopulateOrRefreshFunctionRequest: reads attributes of resources on the target.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.SystemsManagement.Sms
{
    public class PopulateOrRefreshFunctionRequest : StandInFunctionRequest
    {
        public const string FunctionName = "sysapi.populate_or_refresh";

        public PopulateOrRefreshFunctionRequest(IEnumerable<ResourceTags> resourceTags)
            : base(FunctionName, new JArray(resourceTags.Select(r => new JObject
            {
                ["uri"] = r.ResourceUri,
                ["tags"] = new JArray(r.TagsToPopulate.Select(t => t.ToString())),
            })))
        {
        }
    }
}
