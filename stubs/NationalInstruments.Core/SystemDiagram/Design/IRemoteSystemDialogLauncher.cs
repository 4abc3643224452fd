// Stand-in for the host's IRemoteSystemDialogLauncher: only the members this plug-in calls.
namespace NationalInstruments.SystemDiagram.Design
{
    public interface IRemoteSystemDialogLauncher
    {
    }
}
