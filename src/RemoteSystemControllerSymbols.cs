/*
 * Declares the dynamic property symbols, all under one XML namespace, that carry remote system
 * controller state on system model content. HasAdministratorPassword and IsSshEnabled are built as
 * non-copyable, non-persistent and synchronized. The six startup settings are built with a boolean
 * serializer and none of those markers. The resource change service pairs each symbol with a
 * System API attribute tag when it moves values between the backend property bag and the model.
 */
using System.Xml.Linq;
using NationalInstruments.Remote.SystemManagement;
using NationalInstruments.Restricted.Remote.SystemManagement;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement
{
    /// <summary>
    /// The exported symbols are registered under this namespace URI, separate from the schema
    /// namespace field below.
    /// </summary>
    [ExportSymbols("http://www.ni.com/Remote/SystemManagement")]
    public class RemoteSystemControllerSymbols : SymbolsExport
    {
        /// <summary>
        /// Static initializers run in textual order, so this field must stay above the symbols;
        /// moved below them, every builder would receive a null namespace.
        /// </summary>
        private static readonly XNamespace _xmlNamespace =
            RemoteSystemManagementNamespaceSchema.XmlNamespace;

        /// <summary>
        /// If the backend determines that there is no administrator assigned
        /// then this symbol should be set to false; otherwise true.
        /// This symbol is not required so no need to add null checks.
        /// </summary>
        public static readonly DynamicPropertySymbol<bool> HasAdministratorPassword =
            DynamicPropertySymbol.CreateBuilder<bool>("Process.HasAdministratorPassword", _xmlNamespace)
                .AsNonCopyable()
                .AsNonPersistent()
                .WithSynchronization()
                .ToSymbol();

        /// <summary>
        /// Only read from the bag during discovery; ApplyChangeToBag never writes it, so it reports
        /// the target's SSH state but cannot change it.
        /// </summary>
        public static readonly DynamicPropertySymbol<bool> IsSshEnabled =
            DynamicPropertySymbol.CreateBuilder<bool>("Process.IsSshEnabled", _xmlNamespace)
                .AsNonCopyable()
                .AsNonPersistent()
                .WithSynchronization()
                .ToSymbol();

        /// <summary>
        /// First of six startup settings; each is written into the bag on change and read back into
        /// the model on discovery, through the tag with the matching name.
        /// </summary>
        public static readonly DynamicPropertySymbol<bool> UserDirectedSafeMode =
            DynamicPropertySymbol.CreateBuilder<bool>("Process.UserDirectedSafeMode", _xmlNamespace)
                .WithSerializer(
                    PropertySerializers.BooleanSerializer)
                .ToSymbol();

        public static readonly DynamicPropertySymbol<bool> EnableConsoleOut =
            DynamicPropertySymbol.CreateBuilder<bool>("Process.EnableConsoleOut", _xmlNamespace)
                .WithSerializer(
                    PropertySerializers.BooleanSerializer)
                .ToSymbol();

        public static readonly DynamicPropertySymbol<bool> DisableRTStartupApp =
            DynamicPropertySymbol.CreateBuilder<bool>("Process.DisableRTStartupApp", _xmlNamespace)
                .WithSerializer(
                    PropertySerializers.BooleanSerializer)
                .ToSymbol();

        public static readonly DynamicPropertySymbol<bool> DisableFpgaStartupApp =
            DynamicPropertySymbol.CreateBuilder<bool>("Process.DisableFpgaStartupApp", _xmlNamespace)
                .WithSerializer(
                    PropertySerializers.BooleanSerializer)
                .ToSymbol();

        public static readonly DynamicPropertySymbol<bool> LabVIEWProjectAccess =
            DynamicPropertySymbol.CreateBuilder<bool>("Process.LabVIEWProjectAccess", _xmlNamespace)
                .WithSerializer(
                    PropertySerializers.BooleanSerializer)
                .ToSymbol();

        public static readonly DynamicPropertySymbol<bool> EnableEmbeddedUI =
            DynamicPropertySymbol.CreateBuilder<bool>("Process.EnableEmbeddedUI", _xmlNamespace)
                .WithSerializer(
                    PropertySerializers.BooleanSerializer)
                .ToSymbol();
    }
}
