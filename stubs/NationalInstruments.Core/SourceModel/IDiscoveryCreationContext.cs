// Stand-in for the host's IDiscoveryCreationContext: only the members this plug-in calls.
namespace NationalInstruments.SourceModel
{
    public interface IDiscoveryCreationContext
    {
    }
}
