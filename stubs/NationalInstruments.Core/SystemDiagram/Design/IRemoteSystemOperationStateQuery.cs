// Stand-in for the host's IRemoteSystemOperationStateQuery: only the members this plug-in calls.
namespace NationalInstruments.SystemDiagram.Design
{
    public interface IRemoteSystemOperationStateQuery
    {
    }
}
