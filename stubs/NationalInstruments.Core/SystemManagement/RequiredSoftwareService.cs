// Stand-in for the host's RequiredSoftwareService: the software a kind of process needs on its target.
using System.Collections.Generic;

namespace NationalInstruments.SystemManagement
{
    public abstract class RequiredSoftwareService
    {
        /// <summary>Gets the packages the process declares.</summary>
        public abstract IEnumerable<HardwareDriverPackageInfo> Packages { get; }
    }
}
