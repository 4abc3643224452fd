// Stand-in for the host's ResetMode: how a device is reset.
namespace NationalInstruments.SystemManagement
{
    public enum ResetMode
    {
        Soft,
        Hard,
    }
}
