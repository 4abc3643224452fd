/*
 * These tests compose the remote-management parts with MEF against a simulated network parsed from
 * JSON. They drive the systems manager, the discovery back end and the service builder, then
 * assert both on the results and on the JSON that the simulated service changes. Each test
 * installs its own network in the static StandInNetwork.Current before composing. Tests edit that
 * JSON through Target to alter what the service reports, and read it to see what the service
 * wrote. BackEndAsync fixes the usual order: initialize the manager, initialize the back end for
 * one system, then refresh. Listing turns the manager's systems into sorted strings so whole lists
 * can be compared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Remote.SystemManagement.Skyline;
using NationalInstruments.Restricted.FeatureToggles;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SourceModel;
using NationalInstruments.StandIn;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemManagement;
using NationalInstruments.SystemModel;
using NationalInstruments.SystemsManagement;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NationalInstruments.Remote.SystemManagement.Tests
{
    /// <summary>
    /// Jobs 1 to 6: the remote systems list and registration (RemoteSystemsManager), a registered
    /// target's resources, attributes and device operations (RemoteSystemApiDiscoveryBackEnd over
    /// SmsExecutionModule), and what SkylineServiceBuilder's services publish, composed with MEF over
    /// the stand-in systems-management service; and the toggle that switches discovery away from that
    /// service (job 23).
    /// </summary>
    [Collection("StandIn")]
    public sealed class SkylineTests : IDisposable
    {
        /// <summary>
        /// Fixture network with one system per case: rt-lab is registered here, online, with
        /// software and one module; rt-new is discovered with a blank password and empty master; vm
        /// is a virtual platform; rt-other's master is another computer; rt-down is registered here
        /// but offline. A system counts as registered here when its master equals thisComputer's
        /// host name, as the first test's expected list shows. That list also leaves vm out.
        /// </summary>
        private const string Network = @"{
            'thisComputer': { 'hostName': 'dev-pc' },
            'systems': [
                { 'id': 'rt-lab', 'hostName': 'rt-lab', 'ipAddresses': ['10.0.0.5'], 'userName': 'admin', 'password': 'secret', 'comment': 'Rack 1',
                  'productName': 'RT-100', 'productId': 1001, 'vendorName': 'Vendor', 'osFamily': 'NILinuxRT', 'cpuArch': 'x64', 'master': 'dev-pc',
                  'timeZone': 'Europe/Berlin', 'utcOffset': '+0100', 'restartSeconds': 0.2,
                  'systemImage': { 'id': 'image', 'title': 'Base Image', 'version': '24.5.0' },
                  'installedSoftware': [ { 'id': 'daq-driver', 'title': 'DAQ driver', 'version': 'v24.5.0' }, { 'id': 'agent', 'version': '1.0', 'userVisible': false } ],
                  'resources': [ { 'uri': 'Mod1', 'properties': { 'DriverProgName0': 'mod-temp', 'ModelName': 'Temperature Module' } } ] },
                { 'id': 'rt-new', 'hostName': 'rt-new', 'ipAddresses': ['10.0.0.6'], 'userName': 'admin', 'password': '', 'productName': 'RT-200',
                  'vendorName': 'Vendor', 'osFamily': 'NILinuxRT', 'cpuArch': 'x64', 'master': '' },
                { 'id': 'vm', 'hostName': 'vm', 'ipAddresses': ['10.0.0.7'], 'userName': 'admin', 'password': 'vm', 'productName': 'Virtual Platform',
                  'vendorName': 'VMware, Inc.', 'osFamily': 'NILinuxRT', 'cpuArch': 'x86_64', 'master': '' },
                { 'id': 'rt-other', 'hostName': 'rt-other', 'userName': 'admin', 'password': 'x', 'vendorName': 'Vendor', 'osFamily': 'NILinuxRT', 'cpuArch': 'x64', 'master': 'other-pc' },
                { 'id': 'rt-down', 'hostName': 'rt-down', 'userName': 'admin', 'password': 'x', 'vendorName': 'Vendor', 'osFamily': 'NILinuxRT', 'cpuArch': 'x64', 'master': 'dev-pc', 'online': false }
            ] }";

        /// <summary>
        /// xUnit creates a new class instance per test, so each test gets its own container and
        /// network, and Dispose releases the container afterwards.
        /// </summary>
        private readonly CompositionContainer _container;

        public SkylineTests()
        {
            // Set before Compose so the network is already in place when the composed parts are
            // created and first used.
            StandInNetwork.Current = new StandInNetwork(JObject.Parse(Network));
            _container = TestComposition.Compose();
        }

        public void Dispose() => _container.Dispose();

        /// <summary>
        /// Looked up anew on each use. Tests initialize it once and later read RemoteSystems
        /// through another lookup, so they rely on getting the same manager back.
        /// </summary>
        private IRemoteSystemsManager Manager => _container.GetExportedValue<IRemoteSystemsManager>();

        /// <summary>
        /// Returns the live JObject for a system, so writes through it change what the service
        /// reports, and reads show what the service wrote, such as master after registering.
        /// </summary>
        private static JObject Target(string id) => StandInNetwork.Current.FindSystem(id);

        [Fact]
        public async Task TheListShowsTheServicesSystemsAndFollowsItsEvents()
        {
            // Expected entries follow Listing's ordinal sort. vm has no entry at all.
            Assert.Equal(RemoteSystemsManagerState.Initialized, await Manager.InitializeIfNeededAsync());
            Assert.Equal(
                new[] { "rt-down Registered Disconnected", "rt-lab Registered Connected", "rt-new Discovered Unknown", "rt-other RegisteredToOtherSystem Unknown" },
                Listing());

            // Registers and unregisters through the service itself rather than the manager; the
            // two assertions below then show the manager's list following the service's events.
            // Each Initialize call is paired with a Release.
            var service = SystemsManager.InitializeLocalServerInstance();
            await service.RegisterMinionAsync(new SystemCredentials("rt-new", null, "admin", ""));
            await service.UnregisterMinionAsync("rt-lab", true);
            SystemsManager.ReleaseLocalServerInstance();

            // Listing is called again for each assertion so it reads the manager's current list.
            Assert.Contains("rt-new Registered Connected", Listing());
            Assert.Contains("rt-lab Discovered Unknown", Listing());
        }

        [Fact]
        public async Task PingRegisterAndUnregisterASystem()
        {
            await Manager.InitializeIfNeededAsync();

            // Pinging by IP address reports rt-new's host name and leaves it Discovered; only
            // registering sets its master in the JSON to the local host name.
            var pinged = await Manager.PingSystemAsync("10.0.0.6", "admin", "");
            var registered = await Manager.RegisterSystemAsync("rt-new", "admin", "");

            Assert.Equal(("rt-new", RegistrationState.Discovered), (pinged.HostName, pinged.RegistrationState));
            Assert.Equal((RegistrationState.Registered, RemoteSystemConnectionState.Connected, "dev-pc"), (registered.RegistrationState, registered.ConnectionState, (string)Target("rt-new")["master"]));
            await Manager.UnregisterSystemAsync("rt-new");
            // Unregistering empties master again, which returns rt-new to the Discovered Unknown
            // state it starts in.
            Assert.Equal(string.Empty, (string)Target("rt-new")["master"]);
            Assert.Contains("rt-new Discovered Unknown", Listing());
        }

        [Fact]
        public async Task AFailedInitializationEndsInFailedAndARetryReachesTheService()
        {
            // With the service marked as not running, initialization ends in Failed, and later
            // operations throw RegistrationException instead of reaching the service.
            StandInNetwork.Current.ThisComputer["managementServiceRunning"] = false;
            Assert.Equal(RemoteSystemsManagerState.Failed, await Manager.InitializeIfNeededAsync());
            await Assert.ThrowsAsync<RegistrationException>(() => Manager.PingSystemAsync("rt-new", "admin", ""));

            StandInNetwork.Current.ThisComputer["managementServiceRunning"] = true;
            // Failed is sticky: once the service is back, a plain call still answers Failed. Only
            // passing true retries, reaching Initialized and loading rt-lab.
            Assert.Equal(RemoteSystemsManagerState.Failed, await Manager.InitializeIfNeededAsync());
            Assert.Equal(RemoteSystemsManagerState.Initialized, await Manager.InitializeIfNeededAsync(true));
            Assert.Contains("rt-lab Registered Connected", Listing());
        }

        [Theory]
        [InlineData("rt-lab", "wrong", typeof(InvalidCredentialsRegistrationException))]
        [InlineData("vm", "vm", typeof(RegistrationException))]
        [InlineData("rt-down", "x", typeof(InvalidTargetRegistrationException))]
        [InlineData("nowhere", "x", typeof(RegistrationException))]
        public async Task RegistrationIsRefused(string address, string password, Type expected)
        {
            await Manager.InitializeIfNeededAsync();

            // ThrowsAnyAsync accepts any subclass, so the exact type is compared next; without
            // that, the base-type rows would pass with any derived exception.
            var error = await Assert.ThrowsAnyAsync<RegistrationException>(() => Manager.RegisterSystemAsync(address, "admin", password));

            Assert.Equal(expected, error.GetType());
            // Checked for every row: no refused attempt, the vm one included, adds vm to the
            // manager's list.
            Assert.DoesNotContain(Manager.RemoteSystems, s => s.PersistentSystemId == "vm");
        }

        [Fact]
        public async Task UnregisteringASystemTheServiceNoLongerSeesRemovesIt()
        {
            await Manager.InitializeIfNeededAsync();

            // rt-down is offline, yet unregistering it still drops it from the list.
            await Manager.UnregisterSystemAsync("rt-down");

            Assert.DoesNotContain(Manager.RemoteSystems, s => s.PersistentSystemId == "rt-down");
        }

        [Fact]
        public async Task TheBackEndReadsResourcesAndUserVisibleSoftwareAndFollowsChanges()
        {
            var backEnd = await BackEndAsync("rt-lab");

            // The system resource comes first and eth0 second, neither listed under the fixture's
            // resources; Mod1 comes from the fixture.
            Assert.Equal(new[] { "system", "eth0", "Mod1" }, backEnd.Resources.Select(r => r.ResourceId));
            var system = backEnd.Resources[0].Bag;
            // The alias is the host name, the model number comes from productId 1001, and the
            // image title from systemImage. HasAdminPassword is true because rt-lab's password is
            // not blank.
            Assert.Equal(("rt-lab", 1001, "Base Image", true), ((string)system[AttributeTag.DriverUserAlias0], (int)system[AttributeTag.ModelNumber], (string)system[SystemAttribute.ImageTitle], (bool)system[SkylineResourceChangeService.HasAdminPasswordTag]));
            // Exactly one package, because the agent entry has userVisible false; the version
            // string "v24.5.0" comes back as 24.5.0.
            var package = Assert.Single(Software(backEnd).InstalledPackages.Values);
            Assert.Equal(("daq-driver", "DAQ driver", "24.5.0"), (package.Name, package.DisplayName, package.PackageVersion.ToString()));

            ((JArray)Target("rt-lab")["installedSoftware"]).Add(new JObject { ["id"] = "ni-visa", ["version"] = "24.0" });
            Target("rt-lab")["comment"] = "Moved";
            // Only the execution module is refreshed here, not the back end; the two assertions
            // below show the back end's software and resources following that refresh.
            await _container.GetExportedValue<ISmsExecutionModule>().RefreshGrainsAsync("rt-lab", new JobOptions());

            // Sorted because the dictionary's key order is not fixed.
            Assert.Equal(new[] { "daq-driver", "ni-visa" }, Software(backEnd).InstalledPackages.Keys.OrderBy(k => k));
            Assert.Equal("Moved", backEnd.Resources[0].Bag[AttributeTag.SystemUserComment]);
        }

        [Fact]
        public async Task TheBackEndRefusesASystemThatIsNotRegisteredHere()
        {
            await Manager.InitializeIfNeededAsync();
            var backEnd = _container.GetExportedValue<IRemoteDiscoveryBackEnd>();

            // rt-other's master is another computer, so the back end refuses to initialize for it.
            await Assert.ThrowsAsync<RemoteInitializationException>(() => backEnd.InitializeAsync(Manager.RemoteSystems.Single(s => s.PersistentSystemId == "rt-other")));
        }

        [Fact]
        public async Task AttributesAreReadAndEachChangeIsSavedAndReadBack()
        {
            var backEnd = await BackEndAsync("rt-lab");
            var system = (SystemApiResource)backEnd.SystemResource;
            var time = new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc);

            var changes = new Dictionary<AttributeTag, object>
            {
                [AttributeTag.DriverUserAlias0] = "rt-lab-b", [AttributeTag.SystemUserComment] = "Rack 2", [SystemAttribute.TimeZoneOlson] = "UTC", [SystemAttribute.CurrentTime] = time,
            };
            // One save per attribute, each in its own bag, so every status code covers exactly one
            // change.
            foreach (var change in changes)
            {
                var bag = new PropertyBag { [change.Key] = change.Value };
                Assert.Equal(0, (await backEnd.SaveAsync(system, bag)).StatusCode);
            }
            // ModelName is added to read one value that was not written; it comes from
            // productName.
            var read = await backEnd.ExecutePopulateRefreshAsync(backEnd.SystemResource, changes.Keys.Append(AttributeTag.ModelName));

            Assert.Equal(new object[] { "rt-lab-b", "Rack 2", "UTC", "RT-100" }, new[] { AttributeTag.DriverUserAlias0, AttributeTag.SystemUserComment, SystemAttribute.TimeZoneOlson, AttributeTag.ModelName }.Select(t => read[t]));
            // A range instead of equality, since the target's clock keeps running after it is set.
            Assert.InRange((DateTime)read[SystemAttribute.CurrentTime], time, time.AddMinutes(1));
            // Changing the alias also renames the system's host name as the manager reports it.
            Assert.Equal("rt-lab-b", Manager.RemoteSystems.Single(s => s.PersistentSystemId == "rt-lab").HostName);
        }

        /// <summary>The time functions' answers are merged into the populated bag: the time in UTC, the offset in seconds.</summary>
        [Fact]
        public async Task DateAndTimeFromTheTimeFunctionsAreMergedIntoThePopulatedBag()
        {
            var backEnd = await BackEndAsync("rt-lab");

            var bag = await backEnd.ExecutePopulateRefreshAsync(backEnd.SystemResource, new[] { SystemAttribute.CurrentTime, AttributeTag.SystemUserComment, SystemAttribute.CurrentTimeOffset });

            // utcOffset +0100 becomes 3600 seconds. TimeZoneOlson is present although it was not
            // requested, because the time functions' whole answer is merged in.
            Assert.Equal(("Rack 1", 3600, "Europe/Berlin"), ((string)bag[AttributeTag.SystemUserComment], (int)bag[SystemAttribute.CurrentTimeOffset], (string)bag[SystemAttribute.TimeZoneOlson]));
            Assert.Equal(DateTimeKind.Utc, ((DateTime)bag[SystemAttribute.CurrentTime]).Kind);
        }

        [Fact]
        public async Task AFailedTimeFunctionLeavesTheBagWithoutTimeValues()
        {
            var backEnd = await BackEndAsync("rt-lab");
            // Only the offset function fails, but both time values disappear while the comment is
            // still read, so one failure does not fail the whole populate.
            Target("rt-lab")["failingFunctions"] = new JObject { ["timezone.get_offset"] = "Fail" };

            var bag = await backEnd.ExecutePopulateRefreshAsync(backEnd.SystemResource, new[] { SystemAttribute.CurrentTime, AttributeTag.SystemUserComment });

            Assert.Equal("Rack 1", bag[AttributeTag.SystemUserComment]);
            Assert.False(bag.ContainsProperty(SystemAttribute.CurrentTime) || bag.ContainsProperty(SystemAttribute.TimeZoneOlson));
        }

        [Fact]
        public async Task NothingToPopulateReturnsNoBagAndRefreshesTheGrains()
        {
            var backEnd = await BackEndAsync("rt-lab");
            Target("rt-lab")["comment"] = "Moved";

            // An empty tag list returns null. The comment edited above still shows up on the
            // resource afterwards without any explicit refresh.
            Assert.Null(await backEnd.ExecutePopulateRefreshAsync(backEnd.SystemResource, Array.Empty<AttributeTag>()));
            Assert.Equal("Moved", backEnd.Resources[0].Bag[AttributeTag.SystemUserComment]);
        }

        [Theory]
        [InlineData("FunctionNotFound", "Rack 9", (int)ErrorCode.FunctionNotFound, false)]
        [InlineData("Fail", "Größe", (int)ErrorCode.Fail, true)]
        [InlineData(null, "Rack 9", (int)ErrorCode.Timeout, false)]
        public async Task AFailedSaveReportsTheServicesError(string? failure, string comment, int expectedStatus, bool nonAsciiMessage)
        {
            var backEnd = await BackEndAsync("rt-lab");
            if (failure == null)
            {
                Target("rt-lab")["online"] = false;
            }
            else
            {
                Target("rt-lab")["failingFunctions"] = new JObject { ["system.set_computer_desc"] = failure };
            }

            var result = await backEnd.SaveAsync((SystemApiResource)backEnd.SystemResource, new PropertyBag { [AttributeTag.SystemUserComment] = comment });

            Assert.Equal(expectedStatus, result.StatusCode);
            // The non-ASCII message is expected only in the row whose comment holds non-ASCII
            // characters.
            Assert.Equal(nonAsciiMessage, result.Message == LocalizedStrings.SaveWithNonAsciiArgument_JobFailed);
            Assert.Equal("Rack 1", (string)Target("rt-lab")["comment"]);
        }

        [Fact]
        public async Task ResourcesAreCreatedOperatedOnAndDeletedAndTheTargetRestarts()
        {
            var backEnd = await BackEndAsync("rt-lab");

            // The created module gets an id from the back end; it is then found among the
            // refreshed resources by that id.
            var created = await backEnd.CreateAsync(new PropertyBag { [AttributeTag.DriverProgName0] = "mod-ai" });
            var mod = backEnd.Resources.Single(r => r.ResourceId == created.CreatedResource.ResourceId);
            var results = new[]
            {
                await backEnd.ExecuteDeviceResetAsync(mod, ResetMode.Hard),
                await backEnd.ExecuteSelfTestAsync(mod, SelfTestMode.Full),
                await backEnd.ExecuteSelfCalibrationAsync(mod),
                await backEnd.RemoveAsync(mod, DeleteMode.Normal),
                await backEnd.RemoveAsync(mod, DeleteMode.Normal),
                await backEnd.CreateAsync(new PropertyBag()),
                await backEnd.ExecuteRestartAsync(backEnd.SystemResource),
            };

            // Reset, self-test, calibration and the first remove succeed. The second remove of the
            // same module, and a create without a driver name, both give SmsInvalidParameter. The
            // restart succeeds.
            Assert.Equal(new[] { 0, 0, 0, 0, (int)ErrorCode.SmsInvalidParameter, (int)ErrorCode.SmsInvalidParameter, 0 }, results.Select(r => r.StatusCode));
            // After the round trip the list is back to the three starting resources.
            Assert.Equal(new[] { "system", "eth0", "Mod1" }, backEnd.Resources.Select(r => r.ResourceId));
            // The restart leaves the target online and still Registered Connected.
            Assert.True((bool)Target("rt-lab")["online"]);
            Assert.Contains("rt-lab Registered Connected", Listing());
        }

        [Fact]
        public async Task ARestartOfATargetThatDoesNotComeBackEndsInCancellation()
        {
            var backEnd = await BackEndAsync("rt-lab");
            // restartReturns false keeps the target from coming back, and the short timeout ends
            // the wait quickly.
            Target("rt-lab")["restartReturns"] = false;
            var timeout = SystemManagementJobOptions.RestartTimeoutOption.Timeout;
            SystemManagementJobOptions.RestartTimeoutOption.Timeout = 1;
            try
            {
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => backEnd.ExecuteRestartAsync(backEnd.SystemResource));
            }
            finally
            {
                // Restored in finally because the timeout is static and shared with every other
                // test.
                SystemManagementJobOptions.RestartTimeoutOption.Timeout = timeout;
            }
            // After the abandoned restart, the manager reports the target as Disconnected.
            Assert.Contains("rt-lab Registered Disconnected", Listing());
        }

        [Theory]
        [InlineData("secret", false)]
        [InlineData("", true)]
        public async Task TheServiceBuilderPublishesTheTargetsStateAndWarnsOnABlankPassword(string password, bool warns)
        {
            // Set before BackEndAsync so the back end reads the password state this row needs.
            Target("rt-lab")["password"] = password;
            var backEnd = await BackEndAsync("rt-lab");
            var helper = new ProcessServiceBuilderHelper();
            // Picks the single SkylineServiceBuilder among all exported builders and lets it
            // register its services with the helper.
            _container.GetExportedValues<IProcessServiceBuilder>().OfType<SkylineServiceBuilder>().Single().Build(helper);
            // Minimal model: a catalog root holding the persistent id and a child marked as system
            // controller.
            var target = new SystemModelContent("rt-lab", new HardwareKind()) { IsCatalogItemRoot = true };
            target.SetValue(DiscoverySymbols.PersistentSystemId, "rt-lab");
            var controller = target.Add(new SystemModelContent("controller", new HardwareKind()));
            controller.SetValue(DiscoverySymbols.IsSystemController, true);
            var reporter = new RecordingErrorReporter();

            // Updates the controller from the back end's system resource; the assertions below
            // find the image version and packages on the root target.
            helper.GetServices<SystemApiResourceChangeService>(controller.Kind).Single().UpdateContentFromResource(backEnd, controller, backEnd.SystemResource, new DiscoveryModificationContext());
            // Runs each process's error detector; the blank-password warning is expected on the
            // target only in the blank row.
            foreach (var process in target.SelfAndDescendantProcesses)
            {
                helper.GetServices<ErrorDetector>(process.Kind).Single().Check(process, reporter);
            }

            Assert.True(target.TryGetValue(SystemControllerSymbols.SystemImageVersion, out var version) && version == "24.5.0");
            Assert.True(target.TryGetValue(SystemControllerSymbols.InstalledSoftwarePackages, out var packages) && packages.ContainsKey("daq-driver"));
            Assert.Equal(warns, reporter.Warnings.Any(w => w.Process == target && w.Message == RemoteSystemErrorProvider.TargetHasBlankPasswordWarning));
            // The builder also registers services for network interfaces.
            Assert.Contains(helper.Registrations, r => r.KindType == typeof(NetworkInterfaceKind));
        }

        [Fact]
        public void TheSystemConfigurationToggleLeavesTheManagementServicePartsOut()
        {
            // Composed with the toggle on: none of the three exports is present, while the default
            // container has exactly one network discovery.
            using var container = TestComposition.Compose(RemoteManagementFeatureToggles.UseSystemConfiguration);

            Assert.Empty(container.GetExportedValues<IRemoteSystemsManager>());
            Assert.Empty(container.GetExportedValues<IRemoteDiscoveryBackEnd>());
            Assert.Empty(container.GetExportedValues<INetworkHardwareDiscovery>());
            Assert.Single(_container.GetExportedValues<INetworkHardwareDiscovery>());
        }

        /// <summary>
        /// The manager must be initialized first so the system is in its list; the refresh then
        /// fills Resources. The cast gives access to the base class's Resources and SystemResource.
        /// </summary>
        private async Task<SystemApiDiscoveryBackEndBase> BackEndAsync(string id)
        {
            await Manager.InitializeIfNeededAsync();
            var backEnd = (SystemApiDiscoveryBackEndBase)_container.GetExportedValue<IRemoteDiscoveryBackEnd>();
            await backEnd.InitializeAsync(Manager.RemoteSystems.Single(s => s.PersistentSystemId == id));
            await backEnd.RefreshAsync();
            return backEnd;
        }

        /// <summary>
        /// Resolved again on each call, so tests see the software data after a refresh.
        /// </summary>
        private static IRemoteSystemSoftware Software(SystemApiDiscoveryBackEndBase backEnd)
        {
            return backEnd.ResolveResourceToData<IRemoteSystemSoftware>(backEnd.SystemResource);
        }

        private List<string> Listing()
        {
            // Each entry is "id registration connection", sorted so the order the manager
            // enumerates in does not matter.
            return Manager.RemoteSystems.Select(s => $"{s.PersistentSystemId} {s.RegistrationState} {s.ConnectionState}").OrderBy(s => s).ToList();
        }
    }
}
