// Stand-in for the host's IApplicationFeatureSet: the running host application's name and version.
using System;

namespace NationalInstruments.Core
{
    public interface IApplicationFeatureSet
    {
        string ApplicationDisplayName { get; }

        Version ApplicationVersion { get; }
    }
}
