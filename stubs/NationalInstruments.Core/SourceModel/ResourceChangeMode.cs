// Stand-in for the host's ResourceChangeMode: how a resource change is deployed.
namespace NationalInstruments.SourceModel
{
    public enum ResourceChangeMode
    {
        Request,
        PersistentDeploy,
        DiffProperties,
        EditorSetting,
        Immediate,
    }
}
