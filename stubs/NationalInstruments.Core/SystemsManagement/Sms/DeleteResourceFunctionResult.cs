// Stand-in for the host's DeleteResourceFunctionResult.
namespace NationalInstruments.SystemsManagement.Sms
{
    public class DeleteResourceFunctionResult : SmsFunctionResult
    {
        public DeleteResourceFunctionResult(FunctionResult result)
            : base(result)
        {
        }
    }
}
