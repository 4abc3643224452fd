// Stand-in for the host's IDiscoveryCreationContext: links discovered resources to model content.
using NationalInstruments.SystemApi.SystemManagement;

namespace NationalInstruments.SourceModel
{
    public interface IDiscoveryCreationContext
    {
        /// <summary>Gets whether a resource is already linked to the content.</summary>
        bool IsContentAssociated(ISystemModelContent content);

        /// <summary>Links the resource to existing content.</summary>
        void AssociateResourceWithExistingContent(IDiscoveryResource resource, ISystemModelContent content, string itemName);

        /// <summary>Creates content from a catalog item under the parent and links the resource to it.</summary>
        void CreateContentForResource(IDiscoveryResource resource, string catalogItemName, string itemName, IProcess parent);
    }
}
