// Stand-in for the host's IDiscoveryBackEnd: resolves a discovered resource to data of a type.
using NationalInstruments.SystemManagement;

namespace NationalInstruments.SystemApi.SystemManagement
{
    public interface IDiscoveryBackEnd
    {
        /// <summary>Gets the platform of the system; a back end that does not tell has None.</summary>
        PlatformSupportType PlatformType => PlatformSupportType.None;

        T ResolveResourceToData<T>(IDiscoveryResource resource)
            where T : class;
    }
}
