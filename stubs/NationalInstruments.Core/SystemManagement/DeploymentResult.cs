// Stand-in for the host's DeploymentResult: only the members this plug-in calls.
namespace NationalInstruments.SystemManagement
{
    public class DeploymentResult
    {
    }
}
