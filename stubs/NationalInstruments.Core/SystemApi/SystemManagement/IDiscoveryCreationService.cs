// Stand-in for the host's IDiscoveryCreationService: places discovered resources in the model tree.
using System.Collections.Generic;
using NationalInstruments.SourceModel;

namespace NationalInstruments.SystemApi.SystemManagement
{
    public interface IDiscoveryCreationService<TBackEnd>
    {
        IEnumerable<string> SupportedTags { get; }

        void CreateContentForResource(TBackEnd backEnd, IDiscoveryResource resource, IDiscoveryCreationContext context);
    }
}
