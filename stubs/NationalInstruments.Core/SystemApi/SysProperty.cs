// Stand-in for the host's SysProperty: an attribute value read from a property bag.
using System;

namespace NationalInstruments.SystemApi
{
    public readonly struct SysProperty : IEquatable<SysProperty>
    {
        public SysProperty(object value)
        {
            Value = value;
        }

        public object Value { get; }

        public static implicit operator SysProperty(string value) => new SysProperty(value);

        public static explicit operator string(SysProperty property) => (string)property.Value;

        public static explicit operator int(SysProperty property) => (int)property.Value;

        public static explicit operator bool(SysProperty property) => (bool)property.Value;

        public static bool operator ==(SysProperty left, SysProperty right) => left.Equals(right);

        public static bool operator !=(SysProperty left, SysProperty right) => !left.Equals(right);

        public bool Equals(SysProperty other) => Equals(Value, other.Value);

        public override bool Equals(object obj) => obj is SysProperty other && Equals(other);

        public override int GetHashCode() => Value?.GetHashCode() ?? 0;

        public override string ToString() => Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
    }
}
