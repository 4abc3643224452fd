// Stand-in for the host's IXmlMutation: only the members this plug-in calls.
namespace NationalInstruments.DynamicProperties
{
    public interface IXmlMutation
    {
    }
}
