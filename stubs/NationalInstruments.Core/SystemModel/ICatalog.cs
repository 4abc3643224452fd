// Stand-in for the host's ICatalog: only the members this plug-in calls.
namespace NationalInstruments.SystemModel
{
    public interface ICatalog
    {
    }
}
