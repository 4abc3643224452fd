// Stand-in for the host's ISystemsManager: only the members this plug-in calls.
namespace NationalInstruments.SystemsManagement
{
    public interface ISystemsManager
    {
    }
}
