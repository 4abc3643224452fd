// Stand-in for the host's ICommandPresentationContext: only the members this plug-in calls.
namespace NationalInstruments.Shell
{
    public interface ICommandPresentationContext
    {
    }
}
