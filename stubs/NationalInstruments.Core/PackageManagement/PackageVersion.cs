// Stand-in for the host's PackageVersion: a Debian-style package version ([epoch:]upstream[-revision])
// compared the way dpkg compares versions.
using System;

namespace NationalInstruments.PackageManagement
{
    public sealed class PackageVersion : IComparable<PackageVersion>
    {
        private readonly int _epoch;
        private readonly string _upstream;
        private readonly string _revision;

        /// <summary>Parses a version; throws <see cref="ArgumentException"/> when it does not start with a digit.</summary>
        public PackageVersion(string version)
        {
            Text = version = version?.Trim() ?? string.Empty;
            var colon = version.IndexOf(':');
            if (colon > 0 && int.TryParse(version.Substring(0, colon), out var epoch))
            {
                _epoch = epoch;
                version = version.Substring(colon + 1);
            }
            var dash = version.LastIndexOf('-');
            _upstream = dash > 0 ? version.Substring(0, dash) : version;
            _revision = dash > 0 ? version.Substring(dash + 1) : string.Empty;
            if (_upstream.Length == 0 || !char.IsDigit(_upstream[0]))
            {
                throw new ArgumentException($"'{Text}' is not a package version.", nameof(version));
            }
        }

        /// <summary>Gets the version as written.</summary>
        public string Text { get; }

        /// <summary>Gets the upstream part without epoch or revision.</summary>
        public string UpstreamVersion => _upstream;

        public int CompareTo(PackageVersion other)
        {
            if (other is null)
            {
                return 1;
            }
            var result = _epoch.CompareTo(other._epoch);
            if (result == 0)
            {
                result = CompareParts(_upstream, other._upstream);
            }
            return result != 0 ? result : CompareParts(_revision, other._revision);
        }

        // dpkg's rule: alternate non-digit runs (compared character by character, '~' lowest, letters
        // before other characters) and digit runs (compared as numbers).
        private static int CompareParts(string a, string b)
        {
            int i = 0, j = 0;
            while (i < a.Length || j < b.Length)
            {
                while ((i < a.Length && !char.IsDigit(a[i])) || (j < b.Length && !char.IsDigit(b[j])))
                {
                    int ca = i < a.Length && !char.IsDigit(a[i]) ? Order(a[i]) : 0;
                    int cb = j < b.Length && !char.IsDigit(b[j]) ? Order(b[j]) : 0;
                    if (ca != cb)
                    {
                        return ca.CompareTo(cb);
                    }
                    i++;
                    j++;
                }
                long na = 0, nb = 0;
                while (i < a.Length && char.IsDigit(a[i]))
                {
                    na = (na * 10) + (a[i++] - '0');
                }
                while (j < b.Length && char.IsDigit(b[j]))
                {
                    nb = (nb * 10) + (b[j++] - '0');
                }
                if (na != nb)
                {
                    return na.CompareTo(nb);
                }
            }
            return 0;
        }

        private static int Order(char c) => c == '~' ? -1 : char.IsLetter(c) ? c : c + 256;

        public override string ToString() => Text;

        public static bool operator >(PackageVersion a, PackageVersion b) => Compare(a, b) > 0;

        public static bool operator <(PackageVersion a, PackageVersion b) => Compare(a, b) < 0;

        private static int Compare(PackageVersion a, PackageVersion b) => a is null ? (b is null ? 0 : -1) : a.CompareTo(b);
    }
}
