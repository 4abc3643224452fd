/*
 * Tests the software, disk format and firmware wizards through SoftwareManagementModel. Each test
 * gets a fresh JSON target from Target and may mutate it first. OpenAsync then makes that target
 * the only system in a new StandInNetwork.Current, opens a session to it and builds and
 * initializes the model. The test drives model operations and checks either the model or the
 * target's JSON afterwards. Because every OpenAsync call replaces the shared
 * StandInNetwork.Current, the class sits in the "StandIn" collection so that these tests never run
 * in parallel with others that touch it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Remote.SystemManagement.Software;
using NationalInstruments.Remote.SystemManagement.Software.Model;
using NationalInstruments.Remote.SystemManagement.Software.View;
using NationalInstruments.Remote.SystemManagement.Software.ViewModel;
using NationalInstruments.StandIn;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemManagement;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NationalInstruments.Remote.SystemManagement.Tests
{
    /// <summary>
    /// The Manage Software, Format Disk and Firmware Update wizards, through the software model the
    /// wizards build with SoftwareManagementModel.ForSystem; their windows and pages need WPF.
    /// </summary>
    [Collection("StandIn")]
    public class WizardTests
    {
        /// <summary>
        /// Loopback address used three ways: as this computer's address in the network, as the
        /// target's only IP address, and as the address the session connects to.
        /// </summary>
        private const string Address = "127.0.0.1";

        /// <summary>
        /// The launcher finds each wizard's presenter factory by its view model type.
        /// </summary>
        [Fact]
        public void LauncherFindsTheWizardFactories()
        {
            // The private Compose overload with no filter, so the container holds only the
            // composed plug-in parts.
            using var container = Compose();
            Assert.IsType<ManageSoftwareDialogFactory>(container.GetExportedValue<RemoteSystemDialogPresenterFactory<ManageSoftwareDialogViewModel>>());
            Assert.IsType<FormatDiskDialogFactory>(container.GetExportedValue<RemoteSystemDialogPresenterFactory<FormatDiskDialogViewModel>>());
            Assert.IsType<FirmwareUpdateDialogFactory>(container.GetExportedValue<RemoteSystemDialogPresenterFactory<FirmwareUpdateDialogViewModel>>());
        }

        [Fact]
        public async Task ManageSoftwareInstallsWithDependenciesAndRemovesDependents()
        {
            // The target starts with required base-runtime, lib-a, app-b depending on lib-a, and
            // app-c depending on app-b.
            using var model = await OpenAsync(Target());
            var tool = (await model.Session.GetRepositorySoftwareComponentsAsync()).Single(c => c.Id == "tool-x");
            var libA = Installed(model).Single(c => c.Id == "lib-a");

            // As the review page: preview, then run with the removals the preview added.
            var preview = await model.QueryCanInstallWithDependenciesAsync(new[] { tool }, new[] { libA }, true);
            // tool-x depends on lib-y and recommends doc-z, so the install set grows from one
            // package to three.
            Assert.True(preview.CanInstallUninstall);
            Assert.Equal(new[] { "doc-z", "lib-y", "tool-x" }, preview.ComponentsToInstall.Select(c => c.Id).OrderBy(id => id));
            // The removal ids come from the preview rather than from libA alone, so app-b and
            // app-c are removed along with lib-a.
            await model.InstallUninstallComponentsAsync(new[] { tool }, preview.ComponentsToUninstall.Select(c => c.Id).ToArray(), true, new Progress<ISystemOperationUpdate>());

            // Afterwards lib-a, app-b and app-c are gone, the required base-runtime stays, and the
            // three new packages are installed.
            Assert.Equal(new[] { "base-runtime", "doc-z", "lib-y", "tool-x" }, Installed(model).Select(c => c.Id).OrderBy(id => id));
        }

        [Fact]
        public async Task FormatDiskInstallsTheImageAndRegistersTheTargetAgain()
        {
            // The container is needed so that OpenAsync initializes the remote systems manager and
            // hands the host's application integration to the model.
            using var container = Compose();
            using var model = await OpenAsync(Target(), container);
            // Loads the repository, whose only image entry is rt-image 10.0, into
            // CachedAvailableSystemImages.
            await model.InitializeRepositorySoftwareAsync();
            var newImage = model.CachedAvailableSystemImages.Single(c => c.Version == "10.0");
            var steps = new List<string>();

            // ImmediateProgress records each update on the reporting call itself. That way steps
            // is complete when FormatAsync returns, which Progress<T> would not guarantee because
            // it posts to a synchronization context or the thread pool.
            await model.FormatAsync(newImage, new ImmediateProgress(steps));

            // The result is read back from the network's own copy of the target, looked up by id.
            var target = StandInNetwork.Current.FindSystem("rt1");
            Assert.Equal("10.0", (string)target["systemImage"]["version"]);
            Assert.Empty((JArray)target["installedSoftware"]);
            Assert.Equal(newImage, model.InstalledSystemImage);
            // Re-registered as admin with the blank password the format leaves.
            Assert.Contains(nameof(BeginningRegistrationOperationUpdate), steps);
            // The master becomes this computer's hostName as set up in OpenAsync.
            Assert.Equal("dev-pc", (string)target["master"]);
            Assert.IsType<RegisteredSystemAccessIdentifier>(model.AccessInformation.Identifier);
            Assert.Equal(("admin", string.Empty), (model.AccessInformation.UserName, model.AccessInformation.Password));
        }

        [Fact]
        public async Task FirmwareUpdateInstallsTheChosenFile()
        {
            var target = Target();
            // firmware: true makes OpenAsync pass a FirmwareUpdateModel into the software model.
            using var model = await OpenAsync(target, firmware: true);
            var file = Path.Combine(Path.GetTempPath(), "wizard-firmware-9.1.cfg");
            File.WriteAllText(file, "firmware");
            var steps = new List<string>();

            await model.FirmwareModel.UpdateFirmwareAsync(file, new ImmediateProgress(steps));

            // The file is deleted before the assertions, so a failing assertion leaves no file
            // behind.
            File.Delete(file);
            // The expected version is the file name without its extension.
            Assert.Equal("wizard-firmware-9.1", (string)target["firmwareVersion"]);
            Assert.NotEmpty(steps);
        }

        /// <summary>
        /// Removing a package removes what depends on it, pass after pass, until the target accepts
        /// the set; a required package that depends on it stops the set growing and is reported.
        /// </summary>
        [Theory]
        [InlineData(false, true, "app-b,app-c,lib-a", "")]
        [InlineData(true, false, "app-b,app-c,lib-a", "base-runtime")]
        public async Task RemoveSetGrowsUntilTheTargetAccepts(bool requiredDependsOnLibA, bool accepted, string removed, string brokenDependers)
        {
            var target = Target();
            if (requiredDependsOnLibA)
            {
                // installedSoftware[0] is the required base-runtime. In the second case it then
                // depends on lib-a, which removing lib-a would break.
                target["installedSoftware"][0]["depends"] = new JArray("lib-a");
            }
            using var model = await OpenAsync(target);
            var libA = Installed(model).Where(c => c.Id == "lib-a").ToList();

            // Nothing is installed, and lib-a is the only package asked for removal.
            var result = await model.QueryCanInstallWithDependenciesAsync(Array.Empty<SoftwareComponent>(), libA, false);

            Assert.Equal(accepted, result.CanInstallUninstall);
            // Both cases remove the same set: lib-a, then app-b which depends on it, then app-c
            // which depends on app-b. In the second case base-runtime is required, so it is not
            // added and the set is rejected.
            Assert.Equal(removed, string.Join(",", result.ComponentsToUninstall.Select(c => c.Id).OrderBy(id => id)));
            // Distinct keeps each depender once even if it breaks several dependencies.
            Assert.Equal(brokenDependers, string.Join(",", result.BrokenDependencies.Select(d => d.Depender.Id).Distinct()));
        }

        /// <summary>
        /// The host's image filter decides which images and environments the wizards offer; without
        /// a filter everything is allowed.
        /// </summary>
        [Theory]
        [InlineData(true, "10.0", "Image", true)]
        [InlineData(true, "10.0", "Legacy", false)]
        [InlineData(false, "9.0", "Legacy", true)]
        public async Task ImageFilterDecidesWhichImagesAreAllowed(bool withFilter, string version, string type, bool allowed)
        {
            // With withFilter false the filter argument is null and nothing extra is composed.
            using var container = Compose(withFilter ? new OnlyVersionFilter("10.0") : null);
            using var model = await OpenAsync(Target(), container);
            // type is parsed from its name, so "Image" and "Legacy" select the ComponentType
            // members of those names.
            var image = new SoftwareComponent("rt-image", "RT Image", version, string.Empty, Enum.Parse<ComponentType>(type), false);

            // With the filter, a 10.0 Image is allowed but a 10.0 Legacy image is not. Without a
            // filter, even a 9.0 Legacy image is allowed.
            Assert.Equal(allowed, model.IsSystemImageAllowed(image));
            // The installed 9.0 image and the 2023 environment are outside the filter.
            Assert.Equal(withFilter, model.IsSystemImageInstalledAndDisallowed);
            Assert.Equal(withFilter, model.IsProgrammingEnvironmentSetAndDisallowed);
        }

        [Fact]
        public async Task ProgrammingEnvironmentSwitchEnablesOnlyTheChosenFeed()
        {
            var target = Target();
            using var model = await OpenAsync(target);
            // 2023 is current because rt-environment-2023 is the enabled environment feed in
            // Target.
            Assert.Equal("2023", model.CurrentProgrammingEnvironment.Version);
            var nextGeneration = model.SupportedProgrammingEnvironments.Single(e => e.ProgrammingEnvironmentType == ProgrammingEnvironmentType.NextGeneration);

            await model.ChangeProgrammingEnvironmentFeedAsync(nextGeneration);
            // The switch enables the NXG feed and leaves the 2023 feed disabled.
            Assert.Equal("rt-environment-nxg-5.0", EnabledEnvironmentFeeds(target));
            Assert.Same(nextGeneration, model.CurrentProgrammingEnvironment);

            await model.ChangeProgrammingEnvironmentFeedAsync(ProgrammingEnvironment.OtherProgrammingEnvironment);
            // Choosing OtherProgrammingEnvironment disables every environment feed.
            Assert.Equal(string.Empty, EnabledEnvironmentFeeds(target));
            // With no environment feed enabled, the target counts as another environment.
            await model.UpdateProgrammingEnvironmentAsync();
            // The model now reports the same OtherProgrammingEnvironment instance it was given.
            Assert.Same(ProgrammingEnvironment.OtherProgrammingEnvironment, model.CurrentProgrammingEnvironment);
        }

        /// <summary>
        /// Changing the environment removes everything removable when a runtime is installed, and
        /// nothing otherwise.
        /// </summary>
        [Theory]
        [InlineData("ni-labview-realtime", "base-runtime")]
        [InlineData("other-runtime", "app-b,app-c,base-runtime,lib-a,other-runtime")]
        public async Task RuntimeRemovalUninstallsAllOnlyWithARuntime(string runtimeId, string remaining)
        {
            var target = Target();
            ((JArray)target["installedSoftware"]).Add(new JObject { ["id"] = runtimeId, ["version"] = "23.0" });
            using var model = await OpenAsync(target);
            // Only the ni-labview-realtime id counts as an installed runtime.
            Assert.Equal(runtimeId == "ni-labview-realtime", await model.IsRuntimeInstalledAsync());

            await model.RemoveInstalledRuntimeAsync();

            // With the runtime present, everything but the required base-runtime is removed. With
            // other-runtime nothing is removed, so all five packages remain.
            Assert.Equal(remaining, string.Join(",", Installed(model).Select(c => c.Id).OrderBy(id => id)));
        }

        /// <summary>
        /// The package selection rows: updates offer only newer versions, recommended packages start
        /// selected, and required packages cannot be selected for removal.
        /// </summary>
        [Fact]
        public void PackageRowsOfferNewerUpdatesPreselectRecommendedAndKeepRequired()
        {
            var installed = Component("lib-a", "2.0", false);
            // Of 1.0, 3.0 and 2.5, only versions newer than the installed 2.0 are offered, newest
            // first.
            var update = SelectableComponentViewModel.CreateForUpdate(installed, new[] { Component("lib-a", "1.0", false), Component("lib-a", "3.0", false), Component("lib-a", "2.5", false) });
            Assert.Equal(new[] { "3.0", "2.5" }, update.AllVersionComponents.Select(v => v.FullVersion));
            // With no newer version, no update row is created at all.
            Assert.Null(SelectableComponentViewModel.CreateForUpdate(installed, new[] { Component("lib-a", "2.0", false) }));

            // The second argument lists recommended ids, so doc-z starts selected and tool-x does
            // not.
            Assert.True(SelectableComponentViewModel.CreateForAdd(new[] { Component("doc-z", "1.0", false) }, new[] { "doc-z" }).IsSelected);
            Assert.False(SelectableComponentViewModel.CreateForAdd(new[] { Component("tool-x", "1.0", false) }, new[] { "doc-z" }).IsSelected);

            var required = SelectableComponentViewModel.CreateForRemove(Component("base-runtime", "1.0", true));
            // Toggling a required package's row leaves it unselected.
            required.ToggleSelectedCommand.Execute(null);
            Assert.False(required.IsSelected);
        }

        /// <summary>
        /// Single quotes are swapped for double quotes so the text parses as strict JSON. Each call
        /// returns a new object, so a test can mutate its target freely.
        /// </summary>
        private static JObject Target() => JObject.Parse(@"{
            'id': 'rt1', 'hostName': 'rt1', 'ipAddresses': [ '127.0.0.1' ], 'userName': 'admin', 'password': 'pw',
            'productName': 'RT-1', 'productId': 1, 'serialNumber': '0001', 'deviceClass': 'Embedded controller', 'vendorName': 'Vendor',
            'osFamily': 'NILinuxRT', 'cpuArch': 'x64', 'operatingSystemArchitecture': 'Linux x64', 'master': '', 'online': true,
            'systemImage': { 'id': 'rt-image', 'title': 'RT Image', 'version': '9.0', 'type': 'Image' },
            'installedSoftware': [
                { 'id': 'base-runtime', 'version': '1.0', 'required': true },
                { 'id': 'lib-a', 'version': '1.0' },
                { 'id': 'app-b', 'version': '1.0', 'depends': [ 'lib-a' ] },
                { 'id': 'app-c', 'version': '1.0', 'depends': [ 'app-b' ] } ],
            'feeds': [
                { 'name': 'rt-main', 'uri': 'http://127.0.0.1:1/main', 'enabled': true },
                { 'name': 'rt-environment-2023', 'uri': 'http://127.0.0.1:1/2023', 'enabled': true },
                { 'name': 'rt-environment-nxg-5.0', 'uri': 'http://127.0.0.1:1/nxg', 'enabled': false } ],
            'repository': [
                { 'id': 'rt-image', 'title': 'RT Image', 'version': '10.0', 'type': 'Image', 'feed': 'rt-main' },
                { 'id': 'tool-x', 'version': '1.0', 'depends': [ 'lib-y' ], 'recommends': [ 'doc-z' ], 'feed': 'rt-main' },
                { 'id': 'lib-y', 'version': '1.0', 'feed': 'rt-main' },
                { 'id': 'doc-z', 'version': '1.0', 'feed': 'rt-main' } ]
        }".Replace('\'', '"'));

        /// <summary>
        /// Opens the target as the wizards do: a session, then SoftwareManagementModel.ForSystem, with the
        /// host's application integration when a container is given.
        /// </summary>
        private static async Task<SoftwareManagementModel> OpenAsync(JObject target, CompositionContainer container = null, bool firmware = false)
        {
            // Replaces the shared network on every call. The new network contains this computer,
            // dev-pc at Address, and the given target as its only system.
            StandInNetwork.Current = new StandInNetwork(new JObject
            {
                ["thisComputer"] = new JObject { ["hostName"] = "dev-pc", ["address"] = Address },
                ["systems"] = new JArray(target),
            });
            // Stays null when no container is given, so the model is built without the host's
            // application integration.
            IApplicationIntegration integration = null;
            if (container != null)
            {
                // The host lists the remote systems from its start.
                await container.GetExportedValue<IRemoteSystemsManager>().InitializeIfNeededAsync();
                // Fetched after the manager's initialization, matching the host's start-up order.
                integration = container.GetExportedValue<IApplicationIntegration>();
            }
            // The user name and password match the target's admin/pw, and no registered system is
            // attached yet.
            var access = new SimpleRemoteSystemAccessInformation(Address, "admin", "pw", RemoteSystemAccessIdentifier.NoSystem);
            var session = await new SystemConfigurationSessionFactory().CreateSystemSessionAsync(access);
            // The same registry file in the temp folder is used by every test.
            var registry = new FileRegistry(Path.Combine(Path.GetTempPath(), "wizard-tests-registry.json"));
            var model = SoftwareManagementModel.ForSystem(access, session, registry, integration, firmware ? new FirmwareUpdateModel(session) : null);
            // The model must be initialized before a test queries it.
            await model.InitializeAsync();
            return model;
        }

        /// <summary>
        /// Composes as the example host does, with the host's image filter when one is given.
        /// </summary>
        private static CompositionContainer Compose(IRemoteSystemImageFilter filter = null)
        {
            // Composed with no feature toggles enabled, so no part is excluded by one.
            var container = TestComposition.Compose();
            if (filter != null)
            {
                // Exported into the container so that parts resolving IRemoteSystemImageFilter get
                // this filter.
                container.ComposeExportedValue(filter);
            }
            return container;
        }

        /// <summary>
        /// Reads straight from the session, blocking on the task, so the result reflects the target
        /// rather than any model cache.
        /// </summary>
        private static List<SoftwareComponent> Installed(SoftwareManagementModel model) => model.Session.GetInstalledSoftwareComponentsAsync().Result.ToList();

        /// <summary>
        /// Builds a Package whose title is its id.
        /// </summary>
        private static SoftwareComponent Component(string id, string version, bool required) => new SoftwareComponent(id, id, version, string.Empty, ComponentType.Package, required);

        /// <summary>
        /// Comma-joined names of the enabled feeds whose names contain "environment", or an empty
        /// string when there are none.
        /// </summary>
        private static string EnabledEnvironmentFeeds(JObject target) =>
            string.Join(",", target["feeds"].Where(f => (bool)f["enabled"] && ((string)f["name"]).Contains("environment")).Select(f => (string)f["name"]));

        private sealed class ImmediateProgress : IProgress<ISystemOperationUpdate>
        {
            private readonly List<string> _steps;

            public ImmediateProgress(List<string> steps) => _steps = steps;

            /// <summary>
            /// Target events are recorded by event type and all other updates by class name, which
            /// is how the format test finds BeginningRegistrationOperationUpdate.
            /// </summary>
            public void Report(ISystemOperationUpdate value) => _steps.Add(value is TargetEventOperationUpdate update ? update.Arguments.TargetEventType.ToString() : value.GetType().Name);
        }

        /// <summary>
        /// Allows only images of one version and rejects the 2023 programming environment. Both the
        /// installed 9.0 image and Target's 2023 environment fall outside this filter.
        /// </summary>
        private sealed class OnlyVersionFilter : IRemoteSystemImageFilter
        {
            private readonly string _version;

            public OnlyVersionFilter(string version) => _version = version;

            /// <summary>
            /// Every image type is allowed, so only the version decides.
            /// </summary>
            public bool IsSystemImageTypeAllowed(RemoteSystemImageType imageType) => true;

            public bool IsSystemImageAllowed(RemoteSystemImageMetadata imageMetadata) => imageMetadata.Version == _version;

            public bool IsProgrammingEnvironmentAllowed(ProgrammingEnvironmentMetadata environmentMetadata) => environmentMetadata.Version != "2023";
        }
    }
}
