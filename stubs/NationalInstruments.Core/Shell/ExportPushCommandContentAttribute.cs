// Stand-in for the host's ExportPushCommandContentAttribute: only the members this plug-in calls.
namespace NationalInstruments.Shell
{
    [System.AttributeUsage(System.AttributeTargets.All, AllowMultiple = true)]
    public class ExportPushCommandContentAttribute : System.Attribute
    {
    }
}
