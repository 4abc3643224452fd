// Stand-in for the host's IApplicationFeatureSet: only the members this plug-in calls.
namespace NationalInstruments.Core
{
    public interface IApplicationFeatureSet
    {
    }
}
