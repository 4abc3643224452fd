// Stand-in for the host's RemoteSystemImageType: the kinds of system image a target can run.
namespace NationalInstruments
{
    public enum RemoteSystemImageType
    {
        Os,
        Services,
        Container,
        Firmware,
        CustomInstall,
    }
}
