// Stand-in for the host's SetPasswordDialogOptions: only the members this plug-in calls.
namespace NationalInstruments.SystemDiagram.Design
{
    public class SetPasswordDialogOptions
    {
    }
}
