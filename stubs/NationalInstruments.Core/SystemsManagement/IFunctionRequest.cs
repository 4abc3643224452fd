// Stand-in for the host's IFunctionRequest: only the members this plug-in calls.
namespace NationalInstruments.SystemsManagement
{
    public interface IFunctionRequest
    {
    }
}
