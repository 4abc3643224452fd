// Stand-in for the host's ComponentType and ComponentTypeFilter: the kinds of software component on a
// target, and which kinds a query returns.
namespace NationalInstruments.SystemConfiguration
{
    public enum ComponentType
    {
        None,
        Package,
        Driver,
        Image,
        /// <summary>The plug-in calls an operating system image both Image and BaseSystemImage.</summary>
        BaseSystemImage = Image,
        Services,
        Container,
        Legacy,
        LegacySoftware,
        SoftwareSet,
        Application,
    }

    public enum ComponentTypeFilter
    {
        All,
        NonDriver,
    }
}
