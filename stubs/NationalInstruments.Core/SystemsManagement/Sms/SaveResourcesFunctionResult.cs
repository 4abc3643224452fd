// Stand-in for the host's SaveResourcesFunctionResult: the outcome of a save for each resource.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.SystemsManagement.Sms
{
    public class SaveResourcesFunctionResult : FunctionResult
    {
        private SaveResourcesFunctionResult(FunctionResult result, IEnumerable<ResourceDetail> resourceDetails)
            : base(result)
        {
            ResourceDetails = resourceDetails;
        }

        public IEnumerable<ResourceDetail> ResourceDetails { get; }

        /// <summary>Reads the details from the return data of a save function.</summary>
        public static SaveResourcesFunctionResult GetSpecificResult(FunctionResult result)
        {
            var details = (JObject.Parse(result.SerializedReturnData)["resourceDetails"] as JArray)?.OfType<JObject>()
                .Select(d => new ResourceDetail((ErrorCode)(int)d["status"], (string)d["detailedResult"]))
                .ToList();
            return new SaveResourcesFunctionResult(result, details);
        }

        /// <summary>The outcome of a save for one resource.</summary>
        public class ResourceDetail
        {
            public ResourceDetail(ErrorCode status, string detailedResult)
            {
                Status = status;
                DetailedResult = detailedResult;
            }

            public ErrorCode Status { get; }

            public string DetailedResult { get; }
        }
    }
}
