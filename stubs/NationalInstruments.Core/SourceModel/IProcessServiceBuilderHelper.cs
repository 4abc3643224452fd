// Stand-in for the host's IProcessServiceBuilderHelper: only the members this plug-in calls.
namespace NationalInstruments.SourceModel
{
    public interface IProcessServiceBuilderHelper
    {
    }
}
