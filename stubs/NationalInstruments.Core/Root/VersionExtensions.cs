// Stand-in for the host's VersionExtensions: reads version strings such as "1.0.0f0" (major.minor.fix,
// a phase letter, a build number).
using System;
using System.Text.RegularExpressions;

namespace NationalInstruments
{
    public static class VersionExtensions
    {
        public static Version Parse(this string version)
        {
            var match = Regex.Match(version, @"^(\d+)\.(\d+)\.(\d+)(?:[a-z](\d+))?$");
            if (!match.Success)
            {
                throw new FormatException("Not a version: " + version);
            }
            return new Version(int.Parse(match.Groups[1].Value), int.Parse(match.Groups[2].Value), int.Parse(match.Groups[3].Value), match.Groups[4].Success ? int.Parse(match.Groups[4].Value) : 0);
        }
    }
}
