// Stand-in for the host's MultistageDialogOperation: only the members this plug-in calls.
namespace NationalInstruments.SystemDiagram.Design
{
    public class MultistageDialogOperation
    {
    }
}
