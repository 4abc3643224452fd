// Stand-in for the host's PropertyType: only the members this plug-in calls.
namespace NationalInstruments.SystemApi
{
    public enum PropertyType
    {
    }
}
