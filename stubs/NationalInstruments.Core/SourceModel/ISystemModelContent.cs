// Stand-in for the host's ISystemModelContent: only the members this plug-in calls.
namespace NationalInstruments.SourceModel
{
    public interface ISystemModelContent
    {
    }
}
