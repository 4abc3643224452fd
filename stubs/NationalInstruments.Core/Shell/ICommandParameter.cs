// Stand-in for the host's ICommandParameter: only the members this plug-in calls.
namespace NationalInstruments.Shell
{
    public interface ICommandParameter
    {
    }
}
