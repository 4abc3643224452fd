// Stand-in for the host's DiscoveryUtilities: questions about where model content sits, answered
// from the discovery symbols on the content and its ancestors.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemModel;

namespace NationalInstruments.SystemManagement
{
    public static class DiscoveryUtilities
    {
        /// <summary>The persistent id of this computer.</summary>
        public const string LocalSystemId = "localhost";

        public static bool IsSystemController(this ISystemModelContent content) => content.CheckValueIsTrue(DiscoverySymbols.IsSystemController);

        public static bool IsLocalSystemController(this ISystemModelContent content) => content.IsSystemController() && !content.IsContentInRemoteSystem();

        public static bool IsRemoteSystemController(this ISystemModelContent content) => content.IsSystemController() && content.IsContentInRemoteSystem();

        /// <summary>Gets whether the content belongs to a system other than this computer.</summary>
        public static bool IsContentInRemoteSystem(this ISystemModelContent content)
        {
            var id = GetPersistentSystemIdForContent(content);
            return id != null && id != LocalSystemId;
        }

        /// <summary>Gets the persistent id of the system the content belongs to; null when it belongs to none.</summary>
        public static string GetPersistentSystemIdForContent(this ISystemModelContent content)
        {
            foreach (var item in content.SelfAndAncestorContent)
            {
                if (item.TryGetValue(DiscoverySymbols.PersistentSystemId, out var id))
                {
                    return id;
                }
            }
            return null;
        }

        /// <summary>Gets the platform of the system: the targets of the stand-in network are embedded, this computer is none.</summary>
        public static PlatformSupportType GetPlatformType(NationalInstruments.Composition.ICompositionHost host, string persistentSystemId)
        {
            return NationalInstruments.StandIn.StandInNetwork.Current.FindSystem(persistentSystemId) != null ? PlatformSupportType.EmbeddedOrSelf : PlatformSupportType.None;
        }

        /// <summary>Gets the addresses of the network interfaces under the content.</summary>
        public static IEnumerable<IPAddress> GetNetworkInterfaceAddresses(this ISystemModelContent content)
        {
            return content.SelfAndDescendantContent.OfKind<NetworkInterfaceKind>()
                .Select(c => c.TryGetValue(DiscoverySymbols.IpAddress, out var text) && IPAddress.TryParse(text, out var address) ? address : null)
                .Where(a => a != null)
                .ToList();
        }
    }
}
