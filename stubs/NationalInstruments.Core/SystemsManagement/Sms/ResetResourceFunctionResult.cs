// Stand-in for the host's ResetResourceFunctionResult.
namespace NationalInstruments.SystemsManagement.Sms
{
    public class ResetResourceFunctionResult : SmsFunctionResult
    {
        public ResetResourceFunctionResult(FunctionResult result)
            : base(result)
        {
        }
    }
}
