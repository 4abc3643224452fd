// Stand-in for the host's IDiscoveryCreationService: places discovered resources in the model tree.
using NationalInstruments.SourceModel;

namespace NationalInstruments.SystemApi.SystemManagement
{
    public interface IDiscoveryCreationService<TBackEnd>
    {
        void CreateContentForResource(TBackEnd backEnd, IDiscoveryResource resource, IDiscoveryCreationContext context);
    }
}
