// Stand-in for the host's ErrorCode: only the members this plug-in calls.
namespace NationalInstruments.SystemsManagement
{
    public enum ErrorCode
    {
    }
}
