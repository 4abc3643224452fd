// Stand-in for the host's IFunctionArgs: only the members this plug-in calls.
namespace NationalInstruments.SystemsManagement
{
    public interface IFunctionArgs
    {
    }
}
