// Stand-in for the host's IReadOnlyPropertyBag: only the members this plug-in calls.
namespace NationalInstruments.SystemApi
{
    public interface IReadOnlyPropertyBag
    {
    }
}
