// Stand-in for the host's SoftwareComponent: only the members this plug-in calls.
namespace NationalInstruments.SystemConfiguration
{
    public class SoftwareComponent
    {
    }
}
