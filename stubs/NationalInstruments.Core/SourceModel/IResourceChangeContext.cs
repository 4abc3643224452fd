// Stand-in for the host's IResourceChangeContext: only the members this plug-in calls.
namespace NationalInstruments.SourceModel
{
    public interface IResourceChangeContext
    {
    }
}
