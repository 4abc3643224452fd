// Stand-in for the host's PropertyBag: only the members this plug-in calls.
namespace NationalInstruments.SystemApi
{
    public class PropertyBag
    {
    }
}
