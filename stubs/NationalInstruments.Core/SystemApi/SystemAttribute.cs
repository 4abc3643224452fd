// Stand-in for the host's SystemAttribute: attributes of a system resource.
namespace NationalInstruments.SystemApi
{
    public static class SystemAttribute
    {
        public static readonly AttributeTag CurrentTime = new AttributeTag(0x00200000, PropertyType.DateTime, nameof(CurrentTime));
        public static readonly AttributeTag CurrentTimeOffset = new AttributeTag(0x00201000, PropertyType.Int32, nameof(CurrentTimeOffset));
        public static readonly AttributeTag TimeZoneOlson = new AttributeTag(0x00202000, PropertyType.String, nameof(TimeZoneOlson));
        public static readonly AttributeTag ImageTitle = new AttributeTag(0x00203000, PropertyType.String, nameof(ImageTitle));
        public static readonly AttributeTag ImageVersion = new AttributeTag(0x00204000, PropertyType.String, nameof(ImageVersion));
        public static readonly AttributeTag TcpFullDnsName = new AttributeTag(0x00205000, PropertyType.String, nameof(TcpFullDnsName));
    }
}
