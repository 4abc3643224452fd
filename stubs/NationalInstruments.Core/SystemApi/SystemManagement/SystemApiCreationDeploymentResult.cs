// Stand-in for the host's SystemApiCreationDeploymentResult: only the members this plug-in calls.
namespace NationalInstruments.SystemApi.SystemManagement
{
    public class SystemApiCreationDeploymentResult
    {
    }
}
