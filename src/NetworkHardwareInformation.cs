/*
 * Holds one network device's descriptive details as settable properties for
 * INetworkHardwareInformation, with no validation or logic; each text property may be null when
 * unknown.
 */
namespace NationalInstruments.Remote.SystemManagement
{
    internal sealed class NetworkHardwareInformation : INetworkHardwareInformation
    {
        public NetworkHardwareInformation()
        {
        }

        public string? DeviceClass { get; set; }

        public string? Hostname { get; set; }

        public string? IpAddress { get; set; }

        public string? MacAddress { get; set; }

        public string? OperatingSystemArchitecture { get; set; }

        public string? ProductName { get; set; }

        /// <summary>
        /// Unlike the text properties this cannot be null, so an unset product ID reads as 0.
        /// </summary>
        public int ProductId { get; set; }

        public string? SerialNumber { get; set; }

        public string? VendorName { get; set; }

        public string? SystemComment { get; set; }
    }
}
