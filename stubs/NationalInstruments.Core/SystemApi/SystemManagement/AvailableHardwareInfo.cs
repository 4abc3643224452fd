// Stand-in for the host's AvailableHardwareInfo: hardware the user can add.
namespace NationalInstruments.SystemApi.SystemManagement
{
    public abstract class AvailableHardwareInfo
    {
        /// <summary>Gets the address the hardware is reached at.</summary>
        public abstract string NetworkConnectionAddress { get; }
    }
}
