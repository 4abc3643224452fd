// Stand-in for the host's ResetResourceFunctionResult: only the members this plug-in calls.
namespace NationalInstruments.SystemsManagement.Sms
{
    public class ResetResourceFunctionResult
    {
    }
}
