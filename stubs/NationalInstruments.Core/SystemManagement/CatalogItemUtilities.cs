// Stand-in for the host's CatalogItemUtilities: questions about the items made from catalog entries.
using NationalInstruments.SourceModel;

namespace NationalInstruments.SystemManagement
{
    public static class CatalogItemUtilities
    {
        /// <summary>Gets whether the content is the root of the items made from one catalog item.</summary>
        public static bool IsContentRootOfCatalogItem(this ISystemModelContent content) => content is SystemModelContent { IsCatalogItemRoot: true };
    }
}
