// Stand-in for the host's SelfTestMode: how a device tests itself.
namespace NationalInstruments.SystemManagement
{
    public enum SelfTestMode
    {
        Normal,
        Full,
    }
}
