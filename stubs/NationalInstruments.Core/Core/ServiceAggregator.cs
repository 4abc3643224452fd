// Stand-in for the host's ServiceAggregator: only the members this plug-in calls.
namespace NationalInstruments.Core
{
    public class ServiceAggregator
    {
    }
}
