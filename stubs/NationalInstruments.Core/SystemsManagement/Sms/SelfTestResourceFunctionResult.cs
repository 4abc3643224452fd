// Stand-in for the host's SelfTestResourceFunctionResult.
namespace NationalInstruments.SystemsManagement.Sms
{
    public class SelfTestResourceFunctionResult : SmsFunctionResult
    {
        public SelfTestResourceFunctionResult(FunctionResult result)
            : base(result)
        {
        }
    }
}
