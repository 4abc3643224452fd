// Stand-in for the host's UpdatableMinionProperty: only the members this plug-in calls.
namespace NationalInstruments.SystemsManagement
{
    public enum UpdatableMinionProperty
    {
    }
}
