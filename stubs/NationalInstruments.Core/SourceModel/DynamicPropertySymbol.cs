// Stand-in for the host's DynamicPropertySymbol: only the members this plug-in calls.
namespace NationalInstruments.SourceModel
{
    public class DynamicPropertySymbol
    {
    }

    public class DynamicPropertySymbol<T> : DynamicPropertySymbol
    {
    }
}
