// Stand-in for the host's PropertyBagWithResourceUri: only the members this plug-in calls.
namespace NationalInstruments.SystemApi
{
    public class PropertyBagWithResourceUri
    {
    }
}
