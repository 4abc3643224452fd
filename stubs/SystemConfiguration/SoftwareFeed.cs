// Stand-in for the host's SoftwareFeed: a package feed configured on a target, with value equality.
namespace NationalInstruments.SystemConfiguration
{
    public class SoftwareFeed
    {
        public SoftwareFeed(string name, string uri, bool isEnabled, bool isTrusted)
        {
            Name = name;
            Uri = uri;
            IsEnabled = isEnabled;
            IsTrusted = isTrusted;
        }

        public string Name { get; }

        public string Uri { get; }

        public bool IsEnabled { get; }

        public bool IsTrusted { get; }

        public override bool Equals(object obj) =>
            obj is SoftwareFeed other && other.Name == Name && other.Uri == Uri && other.IsEnabled == IsEnabled && other.IsTrusted == IsTrusted;

        public override int GetHashCode() => (Name, Uri, IsEnabled, IsTrusted).GetHashCode();

        public override string ToString() => $"{Name} {Uri}{(IsEnabled ? string.Empty : " (disabled)")}";
    }
}
