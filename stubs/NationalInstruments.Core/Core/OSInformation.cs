// Stand-in for the host's OSInformation: the operating system the host runs on (the host is a Windows application).
namespace NationalInstruments.Core
{
    public enum OSType
    {
        Windows,
        LinuxRT,
        RtIntime32,
    }

    public static class OSInformation
    {
        public static OSType OSType => OSType.Windows;
    }
}
