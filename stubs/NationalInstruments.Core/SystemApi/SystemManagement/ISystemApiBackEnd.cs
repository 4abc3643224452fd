// Stand-in for the host's ISystemApiBackEnd: only the members this plug-in calls.
namespace NationalInstruments.SystemApi.SystemManagement
{
    public interface ISystemApiBackEnd
    {
    }
}
