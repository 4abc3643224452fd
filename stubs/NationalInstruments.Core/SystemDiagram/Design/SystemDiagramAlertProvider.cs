// Stand-in for the host's SystemDiagramAlertProvider: adds alerts to a new document.
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.SystemDiagram.Design
{
    public abstract class SystemDiagramAlertProvider : EnvoyService
    {
        /// <summary>Adds the provider's alerts to a new document.</summary>
        public virtual void AddAlertToNewDocumentIfNeeded(DefinitionDocument document)
        {
        }
    }
}
