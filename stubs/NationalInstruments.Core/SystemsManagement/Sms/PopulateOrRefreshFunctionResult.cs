// Stand-in for the host's PopulateOrRefreshFunctionResult: only the members this plug-in calls.
namespace NationalInstruments.SystemsManagement.Sms
{
    public class PopulateOrRefreshFunctionResult
    {
    }
}
