// Stand-in for the host's IStringResourceProvider: only the members this plug-in calls.
namespace NationalInstruments.CommonModel
{
    public interface IStringResourceProvider
    {
    }
}
