// Stand-in for the host's IDiscoveryModificationContext: only the members this plug-in calls.
namespace NationalInstruments.SourceModel
{
    public interface IDiscoveryModificationContext
    {
    }
}
