// Stand-in for the host's FunctionResult: whether a function succeeded, its status and its JSON return data.
namespace NationalInstruments.SystemsManagement
{
    public class FunctionResult
    {
        public FunctionResult(bool success, ErrorCode statusCode, string serializedReturnData)
        {
            Success = success;
            StatusCode = statusCode;
            SerializedReturnData = serializedReturnData;
        }

        protected FunctionResult(FunctionResult result)
            : this(result.Success, result.StatusCode, result.SerializedReturnData)
        {
        }

        public bool Success { get; }

        public ErrorCode StatusCode { get; }

        public string SerializedReturnData { get; }
    }
}
