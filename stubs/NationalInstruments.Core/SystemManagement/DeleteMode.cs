// Stand-in for the host's DeleteMode: how a resource is deleted.
namespace NationalInstruments.SystemManagement
{
    public enum DeleteMode
    {
        Normal,
    }
}
