// Stand-in for the host's SelfTestMode: only the members this plug-in calls.
namespace NationalInstruments.SystemManagement
{
    public enum SelfTestMode
    {
    }
}
