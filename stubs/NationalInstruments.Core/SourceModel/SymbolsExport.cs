// Stand-in for the host's SymbolsExport: only the members this plug-in calls.
namespace NationalInstruments.SourceModel
{
    public abstract class SymbolsExport
    {
    }
}
