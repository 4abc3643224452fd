// Stand-in for the host's System API function results: status plus the detailed result the target
// returned ({ "detailedResult": ... } in the return data).
using Newtonsoft.Json.Linq;

namespace NationalInstruments.SystemsManagement.Sms
{
    public abstract class SmsFunctionResult : FunctionResult
    {
        protected SmsFunctionResult(FunctionResult result)
            : base(result)
        {
            ReturnData = string.IsNullOrEmpty(result.SerializedReturnData) ? new JObject() : JObject.Parse(result.SerializedReturnData);
            DetailedResult = (string)ReturnData["detailedResult"];
        }

        public string DetailedResult { get; }

        /// <summary>Gets the return data.</summary>
        protected JObject ReturnData { get; }
    }
}
