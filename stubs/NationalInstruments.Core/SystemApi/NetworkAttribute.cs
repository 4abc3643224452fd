// Stand-in for the host's NetworkAttribute: attributes of a network adapter resource.
namespace NationalInstruments.SystemApi
{
    public static class NetworkAttribute
    {
        public static readonly AttributeTag TcpIPv4AddressCount = new AttributeTag(0x00300000, PropertyType.Int32, nameof(TcpIPv4AddressCount));
        public static readonly AttributeTag TcpIPv4Address0 = new AttributeTag(0x00301000, PropertyType.String, nameof(TcpIPv4Address0));
    }
}
