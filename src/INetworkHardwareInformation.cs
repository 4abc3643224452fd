namespace NationalInstruments.Remote.SystemManagement
{
    internal interface INetworkHardwareInformation
    {
    }
}
