// Stand-in for the host's ResourceTags: only the members this plug-in calls.
namespace NationalInstruments.SystemsManagement.Sms
{
    public class ResourceTags
    {
    }
}
