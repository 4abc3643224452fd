// Stand-in for the host's SymbolsExport: the base of a class that exports model symbols.
namespace NationalInstruments.SourceModel
{
    public abstract class SymbolsExport
    {
    }
}
