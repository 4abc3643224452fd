// Stand-in for the host's DefinitionDocument: only the members this plug-in calls.
namespace NationalInstruments.SourceModel.Envoys
{
    public class DefinitionDocument
    {
    }
}
