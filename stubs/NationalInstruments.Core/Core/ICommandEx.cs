// Stand-in for the host's ICommandEx: only the members this plug-in calls.
namespace NationalInstruments.Core
{
    public interface ICommandEx
    {
    }
}
