// Stand-in for the host's SelfCalibrateResourceFunctionResult.
namespace NationalInstruments.SystemsManagement.Sms
{
    public class SelfCalibrateResourceFunctionResult : SmsFunctionResult
    {
        public SelfCalibrateResourceFunctionResult(FunctionResult result)
            : base(result)
        {
        }
    }
}
