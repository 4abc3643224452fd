// Stand-in for the host's MultistageDialogState: only the members this plug-in calls.
namespace NationalInstruments.SystemDiagram.Design
{
    public enum MultistageDialogState
    {
    }
}
