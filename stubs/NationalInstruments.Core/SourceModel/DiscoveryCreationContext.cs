// Stand-in for the host's discovery creation context: links resources to in-memory content
// (SystemModelContent) and creates content from catalog item names it is given kinds for.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.SystemApi.SystemManagement;

namespace NationalInstruments.SourceModel
{
    public sealed class DiscoveryCreationContext : IDiscoveryCreationContext
    {
        private readonly Func<string, ProcessKind> _kindOfCatalogItem;

        /// <param name="kindOfCatalogItem">Gives the kind of content a catalog item makes.</param>
        public DiscoveryCreationContext(Func<string, ProcessKind> kindOfCatalogItem)
        {
            _kindOfCatalogItem = kindOfCatalogItem;
        }

        /// <summary>Gets the content each resource is linked to.</summary>
        public Dictionary<IDiscoveryResource, ISystemModelContent> Associations { get; } = new Dictionary<IDiscoveryResource, ISystemModelContent>();

        public bool IsContentAssociated(ISystemModelContent content) => Associations.Values.Contains(content);

        public void AssociateResourceWithExistingContent(IDiscoveryResource resource, ISystemModelContent content, string itemName)
        {
            Associations[resource] = content;
        }

        public void CreateContentForResource(IDiscoveryResource resource, string catalogItemName, string itemName, IProcess parent)
        {
            var content = ((SystemModelContent)parent).Add(new SystemModelContent(itemName, _kindOfCatalogItem(catalogItemName)) { IsCatalogItemRoot = true });
            Associations[resource] = content;
        }
    }
}
