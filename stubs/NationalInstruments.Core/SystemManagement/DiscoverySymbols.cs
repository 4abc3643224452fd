// Stand-in for the host's DiscoverySymbols: values discovery keeps on model content.
using System.Xml.Linq;
using NationalInstruments.SourceModel;

namespace NationalInstruments.SystemManagement
{
    public static class DiscoverySymbols
    {
        private static readonly XNamespace _xmlNamespace = "http://schemas.example/SystemManagement/Discovery";

        /// <summary>The user's name for a piece of hardware.</summary>
        public static readonly DynamicPropertySymbol<string> HardwareAlias = DynamicPropertySymbol.CreateBuilder<string>(nameof(HardwareAlias), _xmlNamespace).ToSymbol();

        /// <summary>True on the content that is a system's controller.</summary>
        public static readonly DynamicPropertySymbol<bool> IsSystemController = DynamicPropertySymbol.CreateBuilder<bool>(nameof(IsSystemController), _xmlNamespace).ToSymbol();

        /// <summary>The persistent id of the system, on the system's top content.</summary>
        public static readonly DynamicPropertySymbol<string> PersistentSystemId = DynamicPropertySymbol.CreateBuilder<string>(nameof(PersistentSystemId), _xmlNamespace).ToSymbol();

        /// <summary>The address of a network interface.</summary>
        public static readonly DynamicPropertySymbol<string> IpAddress = DynamicPropertySymbol.CreateBuilder<string>(nameof(IpAddress), _xmlNamespace).AsNonPersistent().ToSymbol();
    }
}
