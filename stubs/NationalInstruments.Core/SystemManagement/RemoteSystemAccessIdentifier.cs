// Stand-in for the host's RemoteSystemAccessIdentifier: identifies the system an access is for, with
// value equality so it can key dictionaries.
namespace NationalInstruments.SystemManagement
{
    public class RemoteSystemAccessIdentifier
    {
        /// <summary>No particular system.</summary>
        public static readonly RemoteSystemAccessIdentifier NoSystem = new RemoteSystemAccessIdentifier(string.Empty);

        protected RemoteSystemAccessIdentifier(string value)
        {
            Value = value ?? string.Empty;
        }

        /// <summary>Gets the identifying value.</summary>
        public string Value { get; }

        public override bool Equals(object obj) => obj is RemoteSystemAccessIdentifier other && other.GetType() == GetType() && other.Value == Value;

        public override int GetHashCode() => Value.GetHashCode();
    }
}
