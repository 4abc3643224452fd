// Stand-in for the host's ManageSoftwareDialogOptions: only the members this plug-in calls.
namespace NationalInstruments.SystemDiagram.Design
{
    public class ManageSoftwareDialogOptions
    {
    }
}
