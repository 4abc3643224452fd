// Stand-in for the host's SelfTestResourceFunctionResult: only the members this plug-in calls.
namespace NationalInstruments.SystemsManagement.Sms
{
    public class SelfTestResourceFunctionResult
    {
    }
}
