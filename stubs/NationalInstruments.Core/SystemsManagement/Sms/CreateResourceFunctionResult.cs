// Stand-in for the host's CreateResourceFunctionResult: only the members this plug-in calls.
namespace NationalInstruments.SystemsManagement.Sms
{
    public class CreateResourceFunctionResult
    {
    }
}
