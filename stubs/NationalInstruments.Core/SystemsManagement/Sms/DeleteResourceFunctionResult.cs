// Stand-in for the host's DeleteResourceFunctionResult: only the members this plug-in calls.
namespace NationalInstruments.SystemsManagement.Sms
{
    public class DeleteResourceFunctionResult
    {
    }
}
