// Stand-in for the host's IRemoteSystemDialogStateProvider: only the members this plug-in calls.
namespace NationalInstruments.SystemDiagram.Design
{
    public interface IRemoteSystemDialogStateProvider
    {
    }
}
