// Stand-in for the host's DiagramDiscoveryUtilities: matches system diagram content with the
// discovered content it stands for. The stand-in model has one tree, so content is its own match.
using System.Linq;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.SystemDiagram.Design
{
    public static class DiagramDiscoveryUtilities
    {
        /// <summary>Gets the system controller the content is or is in (or holds), or null.</summary>
        public static ISystemModelContent FindMatchingDiscoverySystemController(ISystemModelContent content)
        {
            return content?.SelfAndAncestorContent.FirstOrDefault(DiscoveryUtilities.IsSystemController)
                ?? content?.SelfAndDescendantContent.FirstOrDefault(DiscoveryUtilities.IsSystemController);
        }

        public static ISystemModelContent GetMatchingDiscoveryContentOrSelf(ISystemModelContent content) => content;

        /// <summary>Gets the user's name for the hardware, else its system's persistent id.</summary>
        public static string GetDiscoveryContentHardwareAlias(ISystemModelContent content)
        {
            return content.TryGetValue(DiscoverySymbols.HardwareAlias, out var alias) ? alias : DiscoveryUtilities.GetPersistentSystemIdForContent(content);
        }
    }
}
