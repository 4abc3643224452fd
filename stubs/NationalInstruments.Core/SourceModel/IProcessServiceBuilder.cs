// Stand-in for the host's IProcessServiceBuilder: only the members this plug-in calls.
namespace NationalInstruments.SourceModel
{
    public interface IProcessServiceBuilder
    {
    }
}
