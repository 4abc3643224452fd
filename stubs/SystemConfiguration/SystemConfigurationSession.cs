// Stand-in for the host's SystemConfigurationSession: a session to one system of the stand-in
// network (a target object of "systems", "thisComputer" for the local system, or the state read
// back from a technical report, read-only). Every answer is read from that state and every change is
// made to it. Keys read besides the base keys: "systemImage" (a component or null),
// "installedSoftware" and "repository" (arrays of components, see SoftwareComponent), "feeds" (see
// SoftwareFeedManager), "supportsLegacyInstallation", "sshEnabled", "cachedSystems" (this computer),
// "installedSoftwareQueryError" (an ErrorCode name the installed-software query fails with).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using NationalInstruments.Remote.SystemManagement.Software;
using NationalInstruments.StandIn;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.SystemConfiguration
{
    internal sealed class SystemConfigurationSession : ISystemConfigurationSession
    {
        /// <summary>The name of the state file inside a technical report.</summary>
        internal const string ReportStateFileName = "system.json";

        private static readonly ComponentType[] SystemImageTypes =
            { ComponentType.Image, ComponentType.BaseSystemImage, ComponentType.Services, ComponentType.Container };

        private readonly bool _isReadOnly;

        internal SystemConfigurationSession(JObject state, bool isReadOnly)
        {
            State = state;
            _isReadOnly = isReadOnly;
            SoftwareFeedManager = new SoftwareFeedManager(this);
        }

        /// <summary>Gets the system's part of the stand-in state.</summary>
        internal JObject State { get; }

        public event EventHandler<TargetEventArgs> OperationUpdateReceived;

        public string IpAddress => (string)(State["ipAddresses"] as JArray)?.FirstOrDefault() ?? (string)State["address"];

        public string Hostname => (string)State["hostName"];

        public int ProductId => (int?)State["productId"] ?? 0;

        public string ProductName => (string)State["productName"];

        public string SerialNumber => (string)State["serialNumber"];

        public string SystemComment => (string)State["comment"];

        public string DeviceClass => (string)State["deviceClass"];

        public string VendorName => (string)State["vendorName"];

        public string OperatingSystemArchitecture => (string)State["operatingSystemArchitecture"];

        public string SaltMinionId => (string)State["id"];

        public bool SupportsLegacyInstallation => (bool?)State["supportsLegacyInstallation"] ?? false;

        public SoftwareFeedManager SoftwareFeedManager { get; }

        public Task<SoftwareComponent> GetInstalledSystemImageAsync()
        {
            var image = State["systemImage"] as JObject;
            return Task.FromResult(image == null ? null : SoftwareComponent.FromJson(image, ComponentType.Image));
        }

        public Task<IEnumerable<SoftwareComponent>> GetInstalledSoftwareComponentsAsync(ComponentTypeFilter filter = ComponentTypeFilter.All)
        {
            if (State["installedSoftwareQueryError"] is JValue error)
            {
                throw new SystemConfigurationException(null, Enum.Parse<ErrorCode>((string)error));
            }
            return Task.FromResult(Components("installedSoftware")
                .Where(c => filter == ComponentTypeFilter.All || c.ComponentType != ComponentType.Driver));
        }

        public Task<IEnumerable<SoftwareComponent>> GetRepositorySystemImagesAsync() => Task.FromResult(Repository(SystemImageTypes));

        public Task<IEnumerable<SoftwareComponent>> GetRepositoryLegacyStartupComponentsAsync() => Task.FromResult(Repository(ComponentType.Application));

        public Task<IEnumerable<SoftwareComponent>> GetRepositoryLegacySoftwareSetsAsync() => Task.FromResult(Repository(ComponentType.SoftwareSet));

        public Task<IEnumerable<SoftwareComponent>> GetRepositorySoftwareComponentsAsync() => Task.FromResult(Repository(ComponentType.Package, ComponentType.Driver));

        public Task ChangeAdministratorPasswordAsync(string newPassword)
        {
            lock (Change())
            {
                State["password"] = newPassword ?? string.Empty;
            }
            return Task.CompletedTask;
        }

        public Task FormatAsync(NetworkInterfaceSettings settings) => FormatAsync(settings, null);

        public Task FormatAsync(NetworkInterfaceSettings settings, string systemImageId, string systemImageVersion)
        {
            var image = Repository(SystemImageTypes).FirstOrDefault(c => c.Id == systemImageId && c.Version == systemImageVersion)
                ?? throw new SystemConfigurationException($"No enabled feed of {Hostname} offers {systemImageId} {systemImageVersion}.", ErrorCode.COMPONENT_NOT_FOUND);
            return FormatAsync(settings, image);
        }

        private Task FormatAsync(NetworkInterfaceSettings settings, SoftwareComponent image)
        {
            lock (Change())
            {
                Raise(TargetEventType.BeginningFormat);
                State["installedSoftware"] = new JArray();
                State["systemImage"] = image?.ToJson();
                State["password"] = string.Empty;
                State["networkInterfaceSettings"] = settings.ToString();
                Raise(TargetEventType.CompletingFormat);
                Raise(TargetEventType.BeginningRestart);
            }
            return Task.CompletedTask;
        }

        public Task<SoftwareOperationResult> CanInstallUninstallComponentsAsync(IEnumerable<SoftwareComponent> componentsToInstall, string[] componentIdsToUninstall, bool autoSelectRecommends)
        {
            lock (StandInNetwork.Current.Lock)
            {
                return Task.FromResult(Plan(componentsToInstall, componentIdsToUninstall, autoSelectRecommends));
            }
        }

        public Task InstallUninstallComponentsAsync(IEnumerable<SoftwareComponent> componentsToInstall, string[] componentIdsToUninstall, bool autoSelectRecommends)
        {
            lock (Change())
            {
                var plan = Plan(componentsToInstall, componentIdsToUninstall, autoSelectRecommends);
                if (!plan.CanInstallUninstall)
                {
                    throw new SystemConfigurationException(string.Join("; ", plan.BrokenDependencies.Select(d => d.FormatUserVisibleDescription())), ErrorCode.BROKEN_DEPENDENCIES);
                }
                Apply(plan.ComponentsToInstall.ToList(), plan.ComponentsToUninstall.Select(c => c.Id).ToList());
            }
            return Task.CompletedTask;
        }

        public Task UninstallAllAsync()
        {
            lock (Change())
            {
                Apply(new List<SoftwareComponent>(), Components("installedSoftware").Where(c => !c.IsRequired()).Select(c => c.Id).ToList());
            }
            return Task.CompletedTask;
        }

        public Task EnableSshAsync()
        {
            lock (Change())
            {
                State["sshEnabled"] = true;
            }
            return Task.CompletedTask;
        }

        /// <summary>Installs a firmware file: the system's "firmwareVersion" becomes the file's name without extension.</summary>
        public Task UpdateFirmwareAsync(string firmwareFilePath)
        {
            if (!File.Exists(firmwareFilePath))
            {
                throw new SystemConfigurationException($"The firmware file {firmwareFilePath} does not exist.", ErrorCode.INVALID_ARG);
            }
            lock (Change())
            {
                Raise(TargetEventType.CurrentComponent, 0, Path.GetFileName(firmwareFilePath));
                State["firmwareVersion"] = Path.GetFileNameWithoutExtension(firmwareFilePath);
                Raise(TargetEventType.OperationProgress, 100);
                Raise(TargetEventType.BeginningRestart);
            }
            return Task.CompletedTask;
        }

        public Task GenerateSystemReportAsync(ReportType reportType, string filePath, bool systemLocked)
        {
            JObject report;
            lock (StandInNetwork.Current.Lock)
            {
                report = (JObject)State.DeepClone();
            }
            report.Remove("password");
            File.Delete(filePath);
            if (reportType == ReportType.Zip)
            {
                using var archive = ZipFile.Open(filePath, ZipArchiveMode.Create);
                using var writer = new StreamWriter(archive.CreateEntry(ReportStateFileName).Open());
                writer.Write(report.ToString());
            }
            else
            {
                var rows = report.Properties().Select(p => $"<tr><th>{WebUtility.HtmlEncode(p.Name)}</th><td><pre>{WebUtility.HtmlEncode(p.Value.ToString())}</pre></td></tr>");
                File.WriteAllText(filePath, $"<html><head><title>{WebUtility.HtmlEncode(Hostname)}</title></head><body><table>{string.Join("\n", rows)}</table></body></html>");
            }
            return Task.CompletedTask;
        }

        /// <summary>Caches how to reach a remote system in this (local) system's state.</summary>
        public void AddOrUpdateCachedSystem(SystemConfigurationSession remoteSession)
        {
            lock (Change())
            {
                RemoveCachedSystem(remoteSession.Hostname);
                CachedSystems.Add(new JObject
                {
                    ["hostName"] = remoteSession.Hostname,
                    ["ipAddress"] = remoteSession.IpAddress,
                    ["productName"] = remoteSession.ProductName,
                    ["serialNumber"] = remoteSession.SerialNumber,
                });
            }
        }

        /// <summary>Forgets a cached remote system by its host name.</summary>
        public void RemoveCachedSystem(string targetName)
        {
            lock (Change())
            {
                CachedSystems.OfType<JObject>().Where(s => string.Equals((string)s["hostName"], targetName, StringComparison.OrdinalIgnoreCase)).ToList().ForEach(s => s.Remove());
            }
        }

        public void Dispose()
        {
        }

        private JArray CachedSystems => State["cachedSystems"] as JArray ?? (JArray)(State["cachedSystems"] = new JArray());

        /// <summary>Gets the lock to hold while the state changes; throws when the session is read-only.</summary>
        internal object Change()
        {
            if (_isReadOnly)
            {
                throw new SystemConfigurationException(null, ErrorCode.SESSION_READ_ONLY);
            }
            return StandInNetwork.Current.Lock;
        }

        private List<SoftwareComponent> Components(string key)
        {
            lock (StandInNetwork.Current.Lock)
            {
                return (State[key] as JArray ?? new JArray()).OfType<JObject>().Select(SoftwareComponent.FromJson).ToList();
            }
        }

        /// <summary>Gets the components of the given types that the system's enabled feeds offer.</summary>
        private IEnumerable<SoftwareComponent> Repository(params ComponentType[] types)
        {
            lock (StandInNetwork.Current.Lock)
            {
                var enabledFeeds = (State["feeds"] as JArray ?? new JArray()).OfType<JObject>()
                    .Where(f => (bool?)f["enabled"] ?? true).Select(f => (string)f["name"]).ToList();
                return (State["repository"] as JArray ?? new JArray()).OfType<JObject>()
                    .Where(c => c["feed"] == null || enabledFeeds.Contains((string)c["feed"]))
                    .Select(SoftwareComponent.FromJson)
                    .Where(c => types.Length == 0 || types.Contains(c.ComponentType))
                    .ToList();
            }
        }

        /// <summary>
        /// Works out what an install/uninstall does: the requested components plus the dependencies
        /// (and, if asked, recommendations) not yet installed, the components removed, and the
        /// dependencies of the remaining components that would be left broken.
        /// </summary>
        private SoftwareOperationResult Plan(IEnumerable<SoftwareComponent> componentsToInstall, string[] componentIdsToUninstall, bool autoSelectRecommends)
        {
            var installed = Components("installedSoftware");
            var repository = Repository().ToList();
            var removeIds = new HashSet<string>(componentIdsToUninstall ?? new string[0]);
            var finalIds = new HashSet<string>(installed.Select(c => c.Id).Where(id => !removeIds.Contains(id)));
            var toInstall = new List<SoftwareComponent>();
            var queue = new Queue<SoftwareComponent>(componentsToInstall ?? Enumerable.Empty<SoftwareComponent>());
            while (queue.Count > 0)
            {
                var requested = queue.Dequeue();
                var component = repository.FirstOrDefault(c => c.Equals(requested))
                    ?? throw new SystemConfigurationException($"No enabled feed of {Hostname} offers {requested}.", ErrorCode.COMPONENT_NOT_FOUND);
                finalIds.Add(component.Id);
                if (installed.Contains(component) || toInstall.Any(c => c.Id == component.Id))
                {
                    continue;
                }
                toInstall.Add(component);
                foreach (var id in component.Depends.Concat(autoSelectRecommends ? component.Recommends : Enumerable.Empty<string>()))
                {
                    var candidate = repository.Where(c => c.Id == id).OrderByDescending(c => new PackageManagement.PackageVersion(c.Version)).FirstOrDefault();
                    if (!finalIds.Contains(id) && candidate != null)
                    {
                        finalIds.Add(id);
                        queue.Enqueue(candidate);
                    }
                }
            }
            var broken = installed.Where(c => finalIds.Contains(c.Id) && !toInstall.Any(t => t.Id == c.Id)).Concat(toInstall)
                .SelectMany(c => c.Depends.Where(id => !finalIds.Contains(id)).Select(id => new Dependency(c, id)))
                .ToList();
            var toUninstall = installed.Where(c => removeIds.Contains(c.Id)).ToList();
            return new SoftwareOperationResult(broken.Count == 0, toInstall, toUninstall, broken);
        }

        private void Apply(IReadOnlyList<SoftwareComponent> install, IReadOnlyList<string> uninstallIds)
        {
            var installedSoftware = State["installedSoftware"] as JArray ?? (JArray)(State["installedSoftware"] = new JArray());
            var steps = install.Count + uninstallIds.Count;
            var done = 0;
            foreach (var id in uninstallIds)
            {
                Raise(TargetEventType.CurrentComponent, 0, id);
                installedSoftware.OfType<JObject>().Where(c => (string)c["id"] == id).ToList().ForEach(c => c.Remove());
                Raise(TargetEventType.OperationProgress, ++done * 100 / steps);
            }
            foreach (var component in install)
            {
                Raise(TargetEventType.CurrentComponent, 0, component.Title);
                Raise(TargetEventType.DownloadingFile, 0, $"{component.Id}_{component.Version}.ipk");
                installedSoftware.OfType<JObject>().Where(c => (string)c["id"] == component.Id).ToList().ForEach(c => c.Remove());
                installedSoftware.Add(component.ToJson());
                Raise(TargetEventType.OperationProgress, ++done * 100 / steps);
            }
            if (steps > 0)
            {
                Raise(TargetEventType.BeginningRestart);
            }
        }

        private void Raise(TargetEventType eventType, int numericData = 0, string stringData = "")
        {
            OperationUpdateReceived?.Invoke(this, new TargetEventArgs(IntPtr.Zero, eventType, numericData, stringData, IntPtr.Zero));
        }
    }
}
