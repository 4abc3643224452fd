// Stand-in for the host's ExpertDetails: only the members this plug-in calls.
namespace NationalInstruments.SystemApi.Hardware
{
    public class ExpertDetails
    {
    }
}
