// Stand-in for the host's UpdatableMinionProperty: what a MinionUpdated event reports as changed.
namespace NationalInstruments.SystemsManagement
{
    public enum UpdatableMinionProperty
    {
        ConnectionInformation,
        Components,
        BagsWithResourceUris,
        Packages,
    }
}
