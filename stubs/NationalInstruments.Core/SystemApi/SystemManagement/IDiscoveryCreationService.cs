// Stand-in for the host's IDiscoveryCreationService: only the members this plug-in calls.
namespace NationalInstruments.SystemApi.SystemManagement
{
    public interface IDiscoveryCreationService<TBackEnd>
    {
    }
}
