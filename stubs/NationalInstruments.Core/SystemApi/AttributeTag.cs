// Stand-in for the host's AttributeTag: only the members this plug-in calls.
namespace NationalInstruments.SystemApi
{
    public class AttributeTag
    {
    }
}
