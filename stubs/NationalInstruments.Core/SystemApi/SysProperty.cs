// Stand-in for the host's SysProperty: an attribute value read from a property bag.
namespace NationalInstruments.SystemApi
{
    public readonly struct SysProperty
    {
        public SysProperty(object value)
        {
            Value = value;
        }

        public object Value { get; }

        public static implicit operator SysProperty(string value) => new SysProperty(value);

        public static explicit operator string(SysProperty property) => (string)property.Value;

        public static explicit operator int(SysProperty property) => (int)property.Value;

        public static bool operator ==(SysProperty left, SysProperty right) => Equals(left.Value, right.Value);

        public static bool operator !=(SysProperty left, SysProperty right) => !(left == right);

        public override bool Equals(object obj) => obj is SysProperty other && this == other;

        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
    }
}
