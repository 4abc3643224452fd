// Stand-in for the host's NIMessageBoxResult: only the members this plug-in calls.
namespace NationalInstruments.Core
{
    public enum NIMessageBoxResult
    {
    }
}
