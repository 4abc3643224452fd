namespace NationalInstruments.Remote.SystemManagement
{
    /// <summary>
    /// Details of a piece of network hardware; <see cref="NetworkHardwareInformation"/> holds them.
    /// </summary>
    internal interface INetworkHardwareInformation
    {
    }
}
