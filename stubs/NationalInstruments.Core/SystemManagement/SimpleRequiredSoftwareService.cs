// Stand-in for the host's SimpleRequiredSoftwareService: a fixed list of required software.
using System.Collections.Generic;

namespace NationalInstruments.SystemManagement
{
    public sealed class SimpleRequiredSoftwareService : RequiredSoftwareService
    {
        private readonly HardwareDriverPackageInfo[] _packages;

        public SimpleRequiredSoftwareService(params HardwareDriverPackageInfo[] packages)
        {
            _packages = packages;
        }

        public override IEnumerable<HardwareDriverPackageInfo> Packages => _packages;
    }
}
