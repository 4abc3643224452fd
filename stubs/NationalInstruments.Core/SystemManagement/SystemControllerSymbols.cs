// Stand-in for the host's SystemControllerSymbols: values the host keeps on a system controller.
using System.Collections.Generic;
using System.Xml.Linq;
using NationalInstruments.PackageManagement;
using NationalInstruments.SourceModel;

namespace NationalInstruments.SystemManagement
{
    public static class SystemControllerSymbols
    {
        private static readonly XNamespace _xmlNamespace = "http://schemas.example/SystemManagement/SystemController";

        public static readonly DynamicPropertySymbol<List<string>> FailedExperts = Create<List<string>>(nameof(FailedExperts));

        public static readonly DynamicPropertySymbol<bool> IsAnyFailedExpertDevelopmentBuild = Create<bool>(nameof(IsAnyFailedExpertDevelopmentBuild));

        public static readonly DynamicPropertySymbol<InstalledSoftwareQueryStatus> InstalledSoftwareQueryStatus = Create<InstalledSoftwareQueryStatus>(nameof(InstalledSoftwareQueryStatus));

        public static readonly DynamicPropertySymbol<IReadOnlyDictionary<string, Package>> InstalledSoftwarePackages = Create<IReadOnlyDictionary<string, Package>>(nameof(InstalledSoftwarePackages));

        public static readonly DynamicPropertySymbol<PlatformSupportType> PlatformType = Create<PlatformSupportType>(nameof(PlatformType));

        public static readonly DynamicPropertySymbol<string> SystemImageName = Create<string>(nameof(SystemImageName));

        public static readonly DynamicPropertySymbol<string> SystemImageVersion = Create<string>(nameof(SystemImageVersion));

        public static readonly DynamicPropertySymbol<string> SystemBootDetails = Create<string>(nameof(SystemBootDetails));

        public static readonly DynamicPropertySymbol<bool> IsSystemBootSafeMode = Create<bool>(nameof(IsSystemBootSafeMode));

        private static DynamicPropertySymbol<T> Create<T>(string name) =>
            DynamicPropertySymbol.CreateBuilder<T>("Process." + name, _xmlNamespace).AsNonPersistent().ToSymbol();
    }
}
