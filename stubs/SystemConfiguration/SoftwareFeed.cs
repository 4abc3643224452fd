// Stand-in for the host's SoftwareFeed: only the members this plug-in calls.
namespace NationalInstruments.SystemConfiguration
{
    public class SoftwareFeed
    {
    }
}
