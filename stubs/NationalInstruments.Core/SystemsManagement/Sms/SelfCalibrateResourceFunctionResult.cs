// Stand-in for the host's SelfCalibrateResourceFunctionResult: only the members this plug-in calls.
namespace NationalInstruments.SystemsManagement.Sms
{
    public class SelfCalibrateResourceFunctionResult
    {
    }
}
