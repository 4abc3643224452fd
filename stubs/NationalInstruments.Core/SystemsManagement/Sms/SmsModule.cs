// Stand-in for the host's SmsModule: only the members this plug-in calls.
namespace NationalInstruments.SystemsManagement.Sms
{
    public static class SmsModule
    {
    }
}
