// Stand-in for the host's AttributeTag: the id and value type of an attribute in a property bag.
using System;

namespace NationalInstruments.SystemApi
{
    public sealed class AttributeTag : IEquatable<AttributeTag>
    {
        public static readonly AttributeTag DriverUserAlias0 = new AttributeTag(0x00100000, PropertyType.String, nameof(DriverUserAlias0));
        public static readonly AttributeTag SystemUserComment = new AttributeTag(0x00101000, PropertyType.String, nameof(SystemUserComment));
        public static readonly AttributeTag ModelNumber = new AttributeTag(0x00102000, PropertyType.Int32, nameof(ModelNumber));
        public static readonly AttributeTag ModelName = new AttributeTag(0x00103000, PropertyType.String, nameof(ModelName));
        public static readonly AttributeTag SerialNumber = new AttributeTag(0x00104000, PropertyType.String, nameof(SerialNumber));
        public static readonly AttributeTag SystemDeviceClass = new AttributeTag(0x00105000, PropertyType.String, nameof(SystemDeviceClass));
        public static readonly AttributeTag VendorName = new AttributeTag(0x00106000, PropertyType.String, nameof(VendorName));
        public static readonly AttributeTag DriverProgName0 = new AttributeTag(0x00107000, PropertyType.String, nameof(DriverProgName0));
        public static readonly AttributeTag OperatingSystemArch = new AttributeTag(0x00108000, PropertyType.String, nameof(OperatingSystemArch));
        public static readonly AttributeTag TcpAddrIP0 = new AttributeTag(0x00109000, PropertyType.String, nameof(TcpAddrIP0));

        private readonly string _name;

        public AttributeTag(uint id, PropertyType type)
            : this(id, type, null)
        {
        }

        internal AttributeTag(uint id, PropertyType type, string name)
        {
            Id = id;
            Type = type;
            _name = name;
        }

        public uint Id { get; }

        public PropertyType Type { get; }

        /// <summary>Gets the tag <paramref name="offset"/> places after this one (indexed attributes such as address 0, 1, ...).</summary>
        public static AttributeTag operator +(AttributeTag tag, int offset)
        {
            return new AttributeTag(tag.Id + (uint)offset, tag.Type, offset == 0 || tag._name == null ? tag._name : tag._name + "+" + offset);
        }

        public static bool operator ==(AttributeTag left, AttributeTag right) => Equals(left, right);

        public static bool operator !=(AttributeTag left, AttributeTag right) => !Equals(left, right);

        public bool Equals(AttributeTag other) => other is not null && other.Id == Id;

        public override bool Equals(object obj) => Equals(obj as AttributeTag);

        public override int GetHashCode() => Id.GetHashCode();

        public override string ToString() => _name ?? "0x" + Id.ToString("X8", System.Globalization.CultureInfo.InvariantCulture);
    }
}
