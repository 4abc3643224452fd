// Stand-in for the host's IQueryService: only the members this plug-in calls.
namespace NationalInstruments.Core
{
    public interface IQueryService
    {
    }
}
