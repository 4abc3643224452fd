// Stand-in for the host's FunctionResult: only the members this plug-in calls.
namespace NationalInstruments.SystemsManagement
{
    public class FunctionResult
    {
    }
}
