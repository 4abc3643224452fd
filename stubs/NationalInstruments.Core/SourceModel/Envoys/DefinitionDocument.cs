// Stand-in for the host's DefinitionDocument: a document of a model definition type, with the alerts
// (by id) the host shows on it.
using System.Collections.Generic;

namespace NationalInstruments.SourceModel.Envoys
{
    public class DefinitionDocument
    {
        public DefinitionDocument(string definitionType)
        {
            DefinitionType = definitionType;
        }

        /// <summary>Gets the name of the document's definition type.</summary>
        public string DefinitionType { get; }

        /// <summary>Gets the ids of the alerts shown on the document.</summary>
        public IList<string> Alerts { get; } = new List<string>();
    }
}
