using System.ComponentModel.Composition;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemDiagram.Design
{
    /// <summary>
    /// <c>EnvoyServiceFactory</c> for the <see cref="RemoteSystemOperationAlertProvider"/> <c>EnvoyService</c>.
    /// </summary>
    [ExportEnvoyServiceFactory(typeof(SystemDiagramAlertProvider))]
    [BindsToModelDefinitionType("SystemManagementDefinition")]
    [BindsToModelDefinitionType("NationalInstruments.SystemDesigner.SystemDiagram.SystemDiagramDefinition")]
    internal class RemoteSystemOperationAlertProviderFactory : EnvoyServiceFactory
    {
        /// <inheritdoc/>
        protected override EnvoyService CreateService()
        {
            // A new provider is created for each request made through this factory, so no state is
            // shared between them.
            return new RemoteSystemOperationAlertProvider();
        }

        /// <summary>
        /// <c>SystemDiagramAlertProvider</c> for Remote System Operation <seealso cref="IDocumentAlertBase"/> instances.
        /// </summary>
        private class RemoteSystemOperationAlertProvider : SystemDiagramAlertProvider
        {
            /// <inheritdoc />
            public override void AddAlertToNewDocumentIfNeeded(DefinitionDocument document)
            {
                // Add a Connect to Remote System alert to the new document.
                RemoteSystemDialogLauncherWrapper
                    .Create(Host, RemoteSystemDialogTypes.Connect, null, null)
                    .AddExistingAlertToNewDocument(document);
            }
        }
    }
}
