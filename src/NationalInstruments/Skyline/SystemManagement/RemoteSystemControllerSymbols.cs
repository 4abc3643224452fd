/*
 * Defines one boolean dynamic property symbol, keyed "Process.HasAdministratorPassword" in the
 * schema's XML namespace. Its builder marks it non-copyable and non-persistent, with
 * synchronization. The class exposes it through the SymbolsExport base.
 */
using System.ComponentModel.Composition;
using NationalInstruments.SourceModel;
using System.Xml.Linq;
using NationalInstruments.Restricted.Remote.SystemManagement.Skyline;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Skyline.SystemManagement
{
    [ExportSymbols("http://www.vendor.example/Skyline/SystemManagement")]
    internal class RemoteSystemControllerSymbols : SymbolsExport
    {
        /// <summary>
        /// Taken from the schema rather than written here, so the property's qualified name follows
        /// that schema's namespace.
        /// </summary>
        private static readonly XNamespace _xmlNamespace = SkylineSystemManagementNamespaceSchema.XmlNamespace;

        /// <summary>
        /// Identifies whether the remote system has a stored administrator password.
        /// </summary>
        public static readonly DynamicPropertySymbol<bool> HasAdministratorPassword =
            DynamicPropertySymbol.CreateBuilder<bool>("Process.HasAdministratorPassword", _xmlNamespace)
                .AsNonCopyable()
                .AsNonPersistent()
                .WithSynchronization()
                .ToSymbol();
    }
}
