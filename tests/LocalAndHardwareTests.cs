using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Composition;
using NationalInstruments.Controls.Shell;
using NationalInstruments.Core;
using NationalInstruments.FeatureToggles;
using NationalInstruments.Remote.SystemDiagram.Design;
using NationalInstruments.Remote.SystemManagement.Skyline;
using NationalInstruments.Restricted.FeatureToggles;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using NationalInstruments.StandIn;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemDiagram.SourceModel;
using NationalInstruments.SystemManagement;
using NationalInstruments.SystemManagement.Catalog;
using NationalInstruments.SystemModel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NationalInstruments.Remote.SystemManagement.Tests
{
    /// <summary>
    /// The local machine (job 7), technical support reports (job 8), network hardware found without
    /// the systems-management service (job 9) and the software a real-time target requires (job 22).
    /// </summary>
    [Collection("StandIn")]
    public sealed class LocalAndHardwareTests : IDisposable
    {
        /// <summary>
        /// A random suffix keeps the report names unique, so the "-*" directory search in
        /// ReportThatCannotBeOpenedLeavesNothingBehind matches only this test's folders.
        /// </summary>
        private readonly string _reportName = "report-test-" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// Files that Dispose deletes. File.Delete does not throw for a file that was never
        /// written, such as the escape target.
        /// </summary>
        private readonly List<string> _files = new List<string>();

        public LocalAndHardwareTests()
        {
            // The default network for every test. Tests that need other targets call UseNetwork
            // again.
            UseNetwork(Target("rt-safe", "NI-Linux x64", "Embedded controller", "127.0.0.6"));
            // Opening a report requires this toggle. ReportPathAndToggleAreChecked shows that a
            // report is refused with it off.
            FeatureToggleSettings.Enable(new[] { SystemDiagramFeatureToggles.TechnicalSupportFileView });
        }

        public void Dispose()
        {
            // Disabling again is harmless when a test has already turned the toggle off.
            FeatureToggleSettings.Disable(new[] { SystemDiagramFeatureToggles.TechnicalSupportFileView });
            _files.ForEach(File.Delete);
        }

        [Fact]
        public async Task LocalAccessorListsSoftwareCachesSystemsAndLocalhostServicePublishesIt()
        {
            // Each test composes its own container and disposes it at the end of the method.
            using var container = TestComposition.Compose();
            var accessor = container.GetExportedValue<ILocalSoftwarePackageAccessor>();
            // This computer lists "app" and the driver "drv", yet only "app" is returned, so the
            // driver entry is left out.
            var (status, packages) = await accessor.GetInstalledSoftwarePackagesAsync();
            Assert.Equal(InstalledSoftwareQueryStatus.Succeeded, status);
            Assert.Equal(new[] { "app" }, packages.Select(p => p.Name));

            var (controller, context) = await PublishLocalAsync(container);
            // The only failed expert is published by its display name. Its version "1.0d3" is the
            // case for which the development build flag is asserted true.
            Assert.Equal(new[] { "Motion expert" }, Value(controller, SystemControllerSymbols.FailedExperts));
            Assert.True(Value(controller, SystemControllerSymbols.IsAnyFailedExpertDevelopmentBuild));
            Assert.Equal(InstalledSoftwareQueryStatus.Succeeded, Value(controller, SystemControllerSymbols.InstalledSoftwareQueryStatus));
            // Installed packages are published as a dictionary keyed by package name.
            Assert.Equal(new[] { "app" }, Value(controller, SystemControllerSymbols.InstalledSoftwarePackages).Keys);

            var cache = container.GetExportedValue<IRemoteSystemCacheManager>();
            using var remote = await container.GetExportedValue<ISystemConfigurationSessionFactory>()
                .CreateSystemSessionAsync(new SimpleRemoteSystemAccessInformation("127.0.0.6", "admin", "pw", RemoteSystemAccessIdentifier.NoSystem));
            // Caching writes the system into this computer's "cachedSystems" array, where it is
            // found by host name.
            await cache.AddOrUpdateCachedSystemAsync(remote);
            Assert.Equal("rt-safe", (string)StandInNetwork.Current.ThisComputer["cachedSystems"].Single()["hostName"]);
            // Removal is also by host name and leaves the array empty.
            await cache.RemoveCachedSystemAsync("rt-safe");
            Assert.Empty(StandInNetwork.Current.ThisComputer["cachedSystems"]);

            // The resolved text for the incorrect-password code must mention the password.
            Assert.Contains("password", container.GetExportedValue<IErrorCodeResolver>().ResolveErrorCodeToString((int)ErrorCode.PASSWORD_INCORRECT));
        }

        /// <summary>A failed query is published as Failed and leaves the packages the model had.</summary>
        [Fact]
        public async Task FailedLocalSoftwareQueryKeepsThePublishedPackages()
        {
            // Set before composing, so the accessor's query reports this error code.
            StandInNetwork.Current.ThisComputer["installedSoftwareQueryError"] = nameof(ErrorCode.ACCESS_DENIED);
            using var container = TestComposition.Compose();
            var (status, packages) = await container.GetExportedValue<ILocalSoftwarePackageAccessor>().GetInstalledSoftwarePackagesAsync();
            Assert.Equal(InstalledSoftwareQueryStatus.Failed, status);
            // A failed query returns no packages along with the Failed status.
            Assert.Empty(packages);

            var (controller, context) = await PublishLocalAsync(container);
            Assert.Equal(InstalledSoftwareQueryStatus.Failed, Value(controller, SystemControllerSymbols.InstalledSoftwareQueryStatus));
            // No write of the packages symbol is recorded, so whatever the controller held before
            // is left in place.
            Assert.DoesNotContain(context.Writes, w => w.Symbol == SystemControllerSymbols.InstalledSoftwarePackages);
        }

        [Fact]
        public async Task ViewTechnicalSupportReportOpensSelectsAndDisposesTheReport()
        {
            // The report holds the system state of rt-safe and a log file in a subfolder.
            var path = WriteReport(_reportName + ".zip", "system.json", "logs/boot.txt");
            using var container = TestComposition.Compose();
            var host = container.GetExportedValue<ICompositionHost>();
            // The command reads the report path from standard input. The original reader is
            // restored in finally so later tests are not affected.
            var input = Console.In;
            Console.SetIn(new StringReader(path + Environment.NewLine));
            try
            {
                ((ShellRelayCommand)ToolsMenuCommands.ViewTechnicalSupportReport).Execute(null, host, new DocumentEditSite());
                // The command starts tasks it does not await. This waits for them before the
                // results are checked.
                await AsyncHelpers.WhenIgnoredTasksCompleteAsync();
            }
            finally
            {
                Console.SetIn(input);
            }

            // The opened report must become the selected system of the live system definition.
            var report = Assert.IsType<FileBackedRemoteSystem>(LiveSystemUtilities.FindLiveSystemDefinition(host).SelectedSystem);
            Assert.Equal("rt-safe", report.HostName);
            // The system id is the report's file name without the extension, followed by "-" and a
            // suffix. The same form is what the folder search in the next test matches.
            Assert.StartsWith(_reportName + "-", report.PersistentSystemId);
            // Entries are extracted into the report's folder with their subfolders kept.
            Assert.True(File.Exists(Path.Combine(report.Directory, "logs", "boot.txt")));
            Assert.Contains(report, container.GetExportedValue<IRemoteSystemsManager>().RemoteSystems);

            // Losing the connection deletes the extracted folder and removes the report from the
            // remote systems manager.
            await container.GetExportedValue<IRemoteSystemStateCoordinator>().NotifyConnectionLostAsync(report.PersistentSystemId);
            Assert.False(Directory.Exists(report.Directory));
            Assert.DoesNotContain(report, container.GetExportedValue<IRemoteSystemsManager>().RemoteSystems);
        }

        /// <summary>An entry that resolves outside the folder fails and leaves no folder behind.</summary>
        [Fact]
        public async Task ReportThatCannotBeOpenedLeavesNothingBehind()
        {
            // The extraction folder sits in the temp directory, so "../escaped.txt" resolves to
            // the temp directory itself, which is the path checked below.
            var path = WriteReport(_reportName + ".zip", "system.json", "../escaped.txt");
            var escaped = Path.Combine(TempFileManagement.TempDirectoryPath, "escaped.txt");
            // Recorded so Dispose removes the file if extraction had written it.
            _files.Add(escaped);
            await Assert.ThrowsAsync<InvalidTargetRegistrationException>(() => FileBackedRemoteSystem.FromTechnicalSupportReportAsync(path, new SystemConfigurationSessionFactory()));
            // No extraction folder named after this report remains once opening has failed.
            Assert.Empty(Directory.GetDirectories(TempFileManagement.TempDirectoryPath, _reportName + "-*"));
            Assert.False(File.Exists(escaped));
        }

        /// <summary>Only an existing file ending in ".zip" (in that case) opens, and only while the toggle is on.</summary>
        [Theory]
        [InlineData(".ZIP", true, true, typeof(InvalidTargetRegistrationException))]
        [InlineData(".zip", true, false, typeof(UnsupportedRegistrationException))]
        public async Task ReportPathAndToggleAreChecked(string extension, bool exists, bool toggle, Type expected)
        {
            // With exists false the path names a file that was never written. Both data rows use
            // an existing file.
            var path = exists ? WriteReport(_reportName + extension, "system.json") : Path.Combine(TempFileManagement.TempDirectoryPath, _reportName + extension);
            if (!toggle)
            {
                FeatureToggleSettings.Disable(new[] { SystemDiagramFeatureToggles.TechnicalSupportFileView });
            }
            // Upper-case ".ZIP" with the toggle on gets InvalidTargetRegistrationException.
            // Lower-case ".zip" with the toggle off gets UnsupportedRegistrationException.
            await Assert.ThrowsAsync(expected, () => FileBackedRemoteSystem.FromTechnicalSupportReportAsync(path, new SystemConfigurationSessionFactory()));
        }

        /// <summary>The blank-password warning follows the target's password, and is given once.</summary>
        [Theory]
        [InlineData("", 1)]
        [InlineData("pw", 0)]
        public async Task HardwareWithoutAgentIsDiscoveredPlacedAndWarnedAbout(string password, int blankPasswordWarnings)
        {
            // The empty password is the case that expects one blank-password warning. "pw" expects
            // none.
            StandInNetwork.Current.FindSystem("rt-safe")["password"] = password;
            using var container = TestComposition.Compose();
            // rt-safe has "saltInstalled" false, so discovery lists it as hardware that can be
            // registered at its only address.
            var discovery = await SubscribedDiscoveryAsync(container);
            var found = Assert.IsType<AvailableRemoteSystemInfo>(Assert.Single(discovery.DiscoveredHardware));
            Assert.Equal(("rt-safe", RegistrationState.CanRegister, "127.0.0.6"), (found.RemoteSystem.HostName, found.RegistrationState, found.NetworkConnectionAddress));

            // The service helper resolves the services registered for each content kind.
            var helper = container.BuildServices();
            // Builds by hand the controller tree that discovery would place: a catalog root marked
            // as system controller and in safe mode, with "switch set" as its boot details.
            var controller = new SystemModelContent("rt-safe", new HardwareKind(), new ContentCurator(container.GetExportedValue<ICompositionHost>())) { IsCatalogItemRoot = true };
            controller.SetValue(DiscoverySymbols.PersistentSystemId, "rt-safe");
            controller.SetValue(DiscoverySymbols.IsSystemController, true);
            controller.SetValue(SystemControllerSymbols.IsSystemBootSafeMode, true);
            controller.SetValue(SystemControllerSymbols.SystemBootDetails, "switch set");
            var ethernet = controller.Add(new SystemModelContent("ethernet", new EthernetConnectorKind()));
            var networkController = controller.Add(new SystemModelContent("network controller", new NetworkControllerKind()));
            // The back end exposes rt-safe's JSON resources and writes its results onto this
            // controller.
            var backEnd = new StandInSystemApiBackEnd(StandInNetwork.Current.FindSystem("rt-safe"), controller);

            // Only the network interface catalog item can be created. Any other name returns null,
            // so no content is made for it.
            var creation = new DiscoveryCreationContext(name => name == NetworkInterfaceCatalogItem.Name ? new NetworkInterfaceKind() : null);
            var context = new DiscoveryModificationContext();
            // Content is created for each resource, and the creation context records each resource
            // with the content made for it.
            backEnd.Resources.ToList().ForEach(r => container.GetExportedValue<IDiscoveryCreationService<INetworkHardwareConfigurationBackEnd>>().CreateContentForResource(backEnd, r, creation));
            foreach (var (resource, content) in creation.Associations)
            {
                // Each created content is then filled from its own resource by the change services
                // of its kind.
                helper.GetServices<ResourceChangeService<INetworkHardwareConfigurationBackEnd>>(content.Kind).ToList().ForEach(s => s.UpdateContentFromResource(backEnd, content, resource, context));
            }
            // The controller itself is filled from the system resource, which carries the image
            // title and the property tags set in Target.
            helper.GetServices<SystemApiResourceChangeService>(controller.Kind).ToList().ForEach(s => s.UpdateContentFromResource(backEnd, controller, backEnd.SystemResource, context));

            // The one created network interface is placed under the ethernet connector, not under
            // the network controller.
            var adapter = Assert.Single(ethernet.Children);
            Assert.IsType<NetworkInterfaceKind>(adapter.Kind);
            Assert.Equal("127.0.0.6", Value(adapter, DiscoverySymbols.IpAddress));
            // The network controller takes the target's host name as its hardware alias.
            Assert.Equal("rt-safe", Value(networkController, DiscoverySymbols.HardwareAlias));
            Assert.True(Value(controller, RemoteSystemControllerSymbols.IsSshEnabled));
            Assert.True(Value(controller, RemoteSystemControllerSymbols.UserDirectedSafeMode));
            // The image name comes from the ImageTitle property of the system resource.
            Assert.Equal("Base System Image", Value(controller, SystemControllerSymbols.SystemImageName));

            var reporter = new RecordingErrorReporter();
            // Runs every error detector registered for each process's kind, from the controller
            // downward, into one reporter.
            controller.SelfAndDescendantProcesses.ToList().ForEach(p => helper.GetServices<ErrorDetector>(p.Kind).ToList().ForEach(d => d.Check(p, reporter)));
            // The safe-mode warning carries the boot details written onto the controller.
            Assert.Contains(reporter.Warnings, w => w.Message == RemoteSystemErrorProvider.SafeModeWarning && w.Arguments.Contains("switch set"));
            Assert.Equal(blankPasswordWarnings, reporter.Warnings.Count(w => w.Message == RemoteSystemErrorProvider.TargetHasBlankPasswordWarning));
            // Exactly one of the controller's detectors is either checker, which is why the
            // blank-password warning is counted once.
            Assert.Single(helper.GetServices<ErrorDetector>(controller.Kind), d => d is RemoteSystemControllerErrorChecker || d is TargetHasBlankPasswordChecker);
        }

        /// <summary>
        /// Listed besides supported systems: PharLap PXI systems, which would be supported on Linux;
        /// marked unsupported: the rest; left out: systems without an architecture and systems the service knows.
        /// </summary>
        [Theory]
        [InlineData("PharLap", "PXI", false, RegistrationState.CanRegister)]
        [InlineData("PharLap", "Desktop", false, RegistrationState.Unsupported)]
        [InlineData("", "Embedded controller", false, null)]
        [InlineData("NI-Linux x64", "Embedded controller", true, null)]
        public async Task DiscoveryListsOnlyHardwareTheServiceCannotManage(string architecture, string deviceClass, bool agent, RegistrationState? expected)
        {
            var target = Target("t1", architecture, deviceClass, "127.0.0.7");
            // With the agent installed the system-management service knows the system, so
            // discovery leaves it out. That is the last data row.
            target["saltInstalled"] = agent;
            UseNetwork(target);
            using var container = TestComposition.Compose();
            // Nullable states let an empty list and a one-element list be compared the same way.
            var states = (await SubscribedDiscoveryAsync(container)).DiscoveredHardware.Cast<AvailableRemoteSystemInfo>().Select(h => (RegistrationState?)h.RegistrationState);
            // A null expected value means nothing is listed.
            Assert.Equal(expected.HasValue ? new[] { expected } : new RegistrationState?[0], states);
        }

        /// <summary>
        /// A refresh of the hardware manager reaches the list: a target that moved is listed once at its
        /// new address, one that went offline is gone, one that came online is listed.
        /// </summary>
        [Fact]
        public async Task DiscoveryFollowsTheHardwareManagersChanges()
        {
            var late = Target("rt-late", "NI-Linux x64", "Embedded controller", "127.0.0.9");
            // rt-late starts offline, so it is not listed before the refresh.
            late["online"] = false;
            UseNetwork(Target("rt-moved", "NI-Linux x64", "Embedded controller", "127.0.0.7"), Target("rt-gone", "NI-Linux x64", "Embedded controller", "127.0.0.8"), late);
            using var container = TestComposition.Compose();
            var discovery = await SubscribedDiscoveryAsync(container);
            // These changes happen after subscribing, so they reach the list only through the
            // refresh events.
            StandInNetwork.Current.FindSystem("rt-moved")["ipAddresses"] = new JArray("127.0.0.17");
            StandInNetwork.Current.FindSystem("rt-gone")["online"] = false;
            StandInNetwork.Current.FindSystem("rt-late")["online"] = true;
            // The refresh pushes the address change, the new offline state and the new online
            // state to discovery.
            await container.GetExportedValue<IReadOnlyLocalHardwareManager>().RefreshAllAsync(false);
            // rt-moved is listed once, at its new address, rt-gone is dropped, and rt-late is
            // added at the end.
            Assert.Equal(
                new[] { "rt-moved at 127.0.0.17", "rt-late at 127.0.0.9" },
                discovery.DiscoveredHardware.Cast<AvailableRemoteSystemInfo>().Select(h => $"{h.RemoteSystem.HostName} at {h.NetworkConnectionAddress}"));
        }

        /// <summary>Bad credentials are reported as such; anything else, and a Linux system that has an image, is not found.</summary>
        [Theory]
        [InlineData("127.0.0.6", "pw", null)]
        [InlineData("127.0.0.6", "wrong", typeof(InvalidCredentialsRegistrationException))]
        [InlineData("127.0.0.99", "pw", typeof(AvailableHardwareNotFoundException))]
        [InlineData("127.0.0.8", "pw", typeof(AvailableHardwareNotFoundException))]
        public async Task LookupAtAddressTellsBadCredentialsFromNotFound(string address, string password, Type? expected)
        {
            var imaged = Target("rt-imaged", "NI-Linux x64", "Embedded controller", "127.0.0.8");
            // A Linux target with a system image at 127.0.0.8. Looking it up must report not found
            // even though the credentials are right.
            imaged["systemImage"] = new JObject { ["id"] = "base", ["title"] = "Base", ["version"] = "1.0", ["type"] = "Image" };
            UseNetwork(Target("rt-safe", "NI-Linux x64", "Embedded controller", "127.0.0.6"), imaged);
            using var container = TestComposition.Compose();
            // The lookup task starts before the branch. ThrowsAsync then awaits that same task.
            var lookup = container.GetExportedValue<INetworkHardwareDiscovery>().GetHardwareAtAddressAsync(address, "admin", password);
            if (expected == null)
            {
                // The correct password at rt-safe's address returns rt-safe alone.
                Assert.Equal("rt-safe", ((AvailableRemoteSystemInfo)Assert.Single(await lookup)).RemoteSystem.HostName);
            }
            else
            {
                await Assert.ThrowsAsync(expected, () => lookup);
            }
        }

        /// <summary>Startup switch changes reach the bag for a request or a persistent deployment only.</summary>
        [Theory]
        [InlineData(ResourceChangeMode.Request, true)]
        [InlineData(ResourceChangeMode.Immediate, false)]
        public void StartupSwitchChangesAreAppliedOnlyInDeploymentModes(ResourceChangeMode mode, bool applied)
        {
            using var container = TestComposition.Compose();
            // The only RemoteSystemResourceChangeService among the services registered for the
            // hardware kind.
            var service = container.BuildServices().GetServices<SystemApiResourceChangeService>(new HardwareKind()).OfType<RemoteSystemResourceChangeService>().Single();
            var controller = new SystemModelContent("rt-safe", new HardwareKind());
            // The change sets EnableConsoleOut from false to true.
            var change = ResourceChangeDescriptor.CreateBuilder().WithContent(controller).WithMode(mode)
                .WithSymbolValueChange(RemoteSystemControllerSymbols.EnableConsoleOut, false, true).Build();
            // Starts from an empty bag, so the switch tag is present only if the change wrote it.
            var resource = new SystemApiResource("system", new PropertyBag());

            // Request mode applies the change and returns true. Immediate mode returns false and
            // leaves the bag without the switch.
            Assert.Equal(applied, service.ApplyChangeToResource(null, change, resource, null));
            Assert.Equal(applied, resource.Bag.ContainsProperty(RemoteSystemControllerSystemApiTags.ConsoleOutSwitch) && (bool)resource.Bag[RemoteSystemControllerSystemApiTags.ConsoleOutSwitch]);
        }

        [Fact]
        public void RealTimeTargetsDeclareTheRequiredRuntime()
        {
            var helper = new ProcessServiceBuilderHelper();
            // Registers the real-time required software for the hardware kind, which the lookup
            // below uses.
            RemoteTargetSoftwareUtilities.RegisterRealTimeRequiredSoftwareService<HardwareKind>(helper);
            var packages = Assert.Single(helper.GetServices<RequiredSoftwareService>(new HardwareKind())).Packages.ToList();
            // The first runtime is required with minimum version 20.1.9. The second is optional
            // with no minimum version.
            Assert.Equal(
                new[] { ("ni-labview-nxg-realtime", true, "20.1.9"), ("ni-labview-realtime", false, (string)null) },
                packages.Select(p => (p.PackageName, p.IsRequired, p.MinimumRequiredVersion)));
            Assert.All(packages, p => Assert.Equal(PlatformSupportType.LinuxRT, p.SupportedPlatforms));
        }

        private static JObject Target(string name, string architecture, string deviceClass, string address)
        {
            // The "resources" entry gives the system resource an image title and two tagged flags,
            // which the hardware test reads back from the controller.
            return new JObject
            {
                ["id"] = name, ["hostName"] = name, ["ipAddresses"] = new JArray(address), ["userName"] = "admin", ["password"] = "pw",
                ["productName"] = "RT-150", ["productId"] = 1, ["serialNumber"] = "S1", ["deviceClass"] = deviceClass, ["vendorName"] = "V",
                ["osFamily"] = "NILinuxRT", ["cpuArch"] = "x64", ["operatingSystemArchitecture"] = architecture, ["master"] = "", ["online"] = true,
                ["saltInstalled"] = false,
                ["resources"] = JArray.Parse("[{ uri: 'system', properties: { ImageTitle: 'Base System Image', '0x14000000': true, '0x0D15E000': true } }]"),
            };
        }

        private static void UseNetwork(params JObject[] systems)
        {
            // Replaces the process-wide network. This computer has one failed expert and two
            // installed packages, one of them a driver.
            StandInNetwork.Current = new StandInNetwork(new JObject
            {
                ["thisComputer"] = JObject.Parse("{ hostName: 'dev-pc', address: '127.0.0.1', failedExperts: [ { displayName: 'Motion expert', productVersion: '1.0d3' } ], "
                    + "installedSoftware: [ { id: 'app', version: '1.0' }, { id: 'drv', version: '2.0', type: 'Driver' } ] }"),
                ["systems"] = new JArray(systems),
            });
        }

        private static async Task<INetworkHardwareDiscovery> SubscribedDiscoveryAsync(CompositionContainer container)
        {
            // The remote systems manager is initialized before subscribing, so discovery starts
            // from initialized state.
            await container.GetExportedValue<IRemoteSystemsManager>().InitializeIfNeededAsync();
            var discovery = container.GetExportedValue<INetworkHardwareDiscovery>();
            // Subscribing is what makes later hardware manager refreshes update
            // DiscoveredHardware.
            discovery.SubscribeToDiscoveryEvents();
            return discovery;
        }

        /// <summary>Publishes what the localhost builder's service writes on this computer's controller.</summary>
        private static async Task<(SystemModelContent, DiscoveryModificationContext)> PublishLocalAsync(CompositionContainer container)
        {
            var helper = new ProcessServiceBuilderHelper();
            // Builds services only from the one localhost builder, so the controller gets only
            // what that builder registers.
            container.GetExportedValues<IProcessServiceBuilder>().OfType<LocalhostProcessServiceBuilder>().Single().Build(helper);
            var controller = new SystemModelContent("dev-pc", new HardwareKind()) { IsCatalogItemRoot = true };
            // The local system id marks the controller as this computer's.
            controller.SetValue(DiscoverySymbols.PersistentSystemId, DiscoveryUtilities.LocalSystemId);
            controller.SetValue(DiscoverySymbols.IsSystemController, true);
            var backEnd = new StandInSystemApiBackEnd(StandInNetwork.Current.ThisComputer, controller);
            // The query runs before publishing, so the back end holds its status and packages when
            // the service reads them.
            await backEnd.QueryInstalledSoftwareAsync(container.GetExportedValue<ILocalSoftwarePackageAccessor>());
            var context = new DiscoveryModificationContext();
            // Exactly one change service is expected for the hardware kind. Its writes are
            // recorded in the returned context.
            Assert.Single(helper.GetServices<SystemApiResourceChangeService>(controller.Kind)).UpdateContentFromResource(backEnd, controller, backEnd.SystemResource, context);
            return (controller, context);
        }

        /// <summary>Writes a zip with the entries in the temp folder; "system.json" holds the state of rt-safe.</summary>
        private string WriteReport(string fileName, params string[] entries)
        {
            var path = Path.Combine(TempFileManagement.TempDirectoryPath, fileName);
            // Recorded before writing, so Dispose removes the zip even if writing fails.
            _files.Add(path);
            using (var archive = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                foreach (var entry in entries)
                {
                    using var writer = new StreamWriter(archive.CreateEntry(entry).Open());
                    // "system.json" receives rt-safe's current JSON, so edits made earlier in a
                    // test are included. Every other entry just holds its own name as text.
                    writer.Write(entry == "system.json" ? StandInNetwork.Current.FindSystem("rt-safe").ToString() : entry);
                }
            }
            return path;
        }

        private static T Value<T>(ISystemModelContent content, DynamicPropertySymbol<T> symbol)
        {
            // An unset symbol fails the test with a message naming the symbol and the content,
            // instead of returning a default value.
            Assert.True(content.TryGetValue(symbol, out var value), $"{symbol} is not set on {content}");
            return value;
        }
    }
}
