// Stand-in for the host's IErrorCodeResolver: only the members this plug-in calls.
namespace NationalInstruments.SystemManagement
{
    public interface IErrorCodeResolver
    {
    }
}
