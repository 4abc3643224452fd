// Stand-in for the host's RefreshableMinionProperties: what a job asks the service to refresh afterwards.
namespace NationalInstruments.SystemsManagement
{
    [System.Flags]
    public enum RefreshableMinionProperties
    {
        None = 0,
        Grains = 1,
        Resources = 2,
    }
}
