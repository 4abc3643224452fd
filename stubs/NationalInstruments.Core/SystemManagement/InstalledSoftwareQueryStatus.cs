// Stand-in for the host's InstalledSoftwareQueryStatus: how a query of installed software ended.
namespace NationalInstruments.SystemManagement
{
    public enum InstalledSoftwareQueryStatus
    {
        NotExecuted,
        Succeeded,
        Failed,
        TargetHasNoInstallationInformation,
    }
}
