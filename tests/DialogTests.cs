using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using NationalInstruments.Core;
using NationalInstruments.DataValues;
using NationalInstruments.Remote.SystemDiagram.Design;
using NationalInstruments.Remote.SystemManagement.Software.View;
using NationalInstruments.Remote.SystemManagement.Software.ViewModel;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.StandIn;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemManagement;
using NationalInstruments.SystemModel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NationalInstruments.Remote.SystemManagement.Tests
{
    /// <summary>
    /// Jobs 14 to 20: the remote-system dialogs from their factories through the view models to the
    /// stand-ins (their windows need WPF), the launcher's cache, and the controller's configuration
    /// pane, startup settings and connect alert.
    /// </summary>
    [Collection("StandIn")]
    public sealed class DialogTests : IDisposable
    {
        /// <summary>
        /// Composed once per test, since xUnit creates a new instance of the class for each test
        /// and disposes it afterwards.
        /// </summary>
        private readonly CompositionContainer _container;
        /// <summary>
        /// A fresh temporary folder per test for reports and configuration files, removed with its
        /// contents in Dispose.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("dialog-tests").FullName;

        /// <summary>
        /// Replaces the static network before composing, so each test starts from the same JSON
        /// even though tests change passwords, the online flag and feeds in place.
        /// </summary>
        public DialogTests()
        {
            // "down" has online false, so FindTarget refuses it with SYSTEM_NOT_FOUND; rt2's empty
            // password matches an empty typed one; "dev-pc" is this computer's host name, so a
            // session to it opens on this computer rather than on a target.
            StandInNetwork.Current = new StandInNetwork(JObject.Parse(@"{ thisComputer: { hostName: 'dev-pc' }, systems: [
                { id: 'rt1', hostName: 'rt1', ipAddresses: ['127.0.0.1'], userName: 'admin', password: 'pw', comment: 'Rack', productName: 'RT-100',
                  serialNumber: 'S1', master: 'dev-pc', online: true, feeds: [ { name: 'dist', uri: 'http://127.0.0.1/dist' } ],
                  resources: [ { uri: 'system', properties: { '0x0D15E000': true, '0x0D15F000': false, '0x14002000': false, '0x05105000': false, '0x13000000': true, '0x14004000': false } } ] },
                { id: 'rt2', hostName: 'rt2', ipAddresses: ['127.0.0.1'], userName: 'admin', password: '', comment: 'Bench', online: true },
                { id: 'down', hostName: 'down', ipAddresses: ['127.0.0.9'], userName: 'admin', password: 'x', online: false } ] }"));
            _container = TestComposition.Compose();
        }

        public void Dispose()
        {
            _container.Dispose();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Only the ManageSoftware case closes while still InProgress and is kept; its returned
        /// operation still reads Cancelled. TechnicalReport also closes InProgress, but is neither
        /// kept nor left undisposed. A kept provider is never disposed; every other case is
        /// disposed.
        /// </summary>
        [Theory]
        [InlineData(RemoteSystemDialogTypes.ManageSoftware, MultistageDialogState.InProgress, MultistageDialogState.Cancelled, true)]
        [InlineData(RemoteSystemDialogTypes.FormatDisk, MultistageDialogState.Succeeded, MultistageDialogState.Succeeded, false)]
        [InlineData(RemoteSystemDialogTypes.TechnicalReport, MultistageDialogState.InProgress, MultistageDialogState.InProgress, false)]
        [InlineData(RemoteSystemDialogTypes.SetPassword, MultistageDialogState.Cancelled, MultistageDialogState.Cancelled, false)]
        public void LauncherKeepsOnlyHideableDialogsClosedWhileRunning(RemoteSystemDialogTypes type, MultistageDialogState onClose, MultistageDialogState returned, bool kept)
        {
            // Cast to the concrete launcher to reach IsOperationInProgress and the other members
            // the interface lacks.
            var launcher = (RemoteSystemDialogLauncher)_container.GetExportedValue<IRemoteSystemDialogLauncher>();
            var provider = new TestOperation(type);

            // The fake's ShowDialog moves its state to onClose, as if the user closed the dialog
            // while the operation was in that state.
            var operation = Show(launcher, provider, onClose);

            Assert.Equal(returned, operation.State);
            Assert.Equal(kept, launcher.IsOperationInProgress(type, provider.SystemIdentifier));
            Assert.Equal(!kept, provider.Disposed);
        }

        /// <summary>
        /// Two dialogs are hidden while running, one per system; a hidden dialog is shown again
        /// only after its operation ends, and a finished one that is never shown again is disposed
        /// by CleanupCompletedOperations.
        /// </summary>
        [Fact]
        public async Task LauncherResumesAHiddenDialogOnlyOnceItsOperationEnded()
        {
            var launcher = (RemoteSystemDialogLauncher)_container.GetExportedValue<IRemoteSystemDialogLauncher>();
            var running = new TestOperation(RemoteSystemDialogTypes.ManageSoftware);
            var other = new TestOperation(RemoteSystemDialogTypes.FirmwareUpdate, "rt2");
            Show(launcher, running, MultistageDialogState.InProgress);
            Show(launcher, other, MultistageDialogState.InProgress);

            // While the operation is still InProgress the call returns its state without showing
            // the dialog again, so Shown stays at the 1 from the first Show.
            Assert.Equal(MultistageDialogState.InProgress, (await launcher.ShowHiddenManageSoftwareDialogAsync(running.SystemIdentifier)).State);
            Assert.Equal(1, running.Shown);
            Assert.True(launcher.TryGetInProgressOperations(out var hidden));
            // Both hidden operations are listed, including the FirmwareUpdate one for rt2.
            Assert.Equal(2, hidden.Count());

            // Ends both operations as if their background work finished; StateOnClose makes the
            // reshown dialog report Succeeded when it closes.
            running.State = MultistageDialogState.Succeeded;
            other.State = MultistageDialogState.Failed;
            running.StateOnClose = MultistageDialogState.Succeeded;
            Assert.Equal(MultistageDialogState.Succeeded, (await launcher.ShowHiddenManageSoftwareDialogAsync(running.SystemIdentifier)).State);
            Assert.Equal(2, running.Shown);
            // Showing the finished dialog again disposes it, while the failed one for rt2 stays
            // until the cleanup below.
            Assert.True(running.Disposed);
            launcher.CleanupCompletedOperations();
            Assert.True(other.Disposed);
            Assert.False(launcher.TryGetInProgressOperations(out _));
        }

        /// <summary>
        /// rt2's password is empty, so the session opens with it; afterwards both the target's JSON
        /// and the caller's access information hold the new password, so later sessions log in with
        /// it.
        /// </summary>
        [Fact]
        public async Task SetPasswordDialogChangesThePasswordThroughTheSession()
        {
            var (dialog, access) = await OpenAsync<SetPasswordDialogViewModel>("rt2", new SetPasswordDialogOptions());
            dialog.SetPasswordViewModel.NewPassword = dialog.SetPasswordViewModel.ConfirmNewPassword = "new";

            Assert.True(await dialog.SetPasswordViewModel.TrySetPasswordAsync());

            Assert.Equal("new", (string)StandInNetwork.Current.FindSystem("rt2")["password"]);
            Assert.Equal("new", access.Password);
        }

        /// <summary>
        /// Cases: no old-password field and a confirmation that differs from the new password flags
        /// only the new fields; a new password equal to the old one flags both; a wrong old
        /// password flags only the old field. In every case rt1 keeps "pw".
        /// </summary>
        [Theory]
        [InlineData(null, "a", "b", false, true)]
        [InlineData("pw", "pw", "pw", true, true)]
        [InlineData("wrong", "a", "a", true, false)]
        public async Task SetPasswordRefusesBadEntriesAndKeepsThePassword(string? oldPassword, string newPassword, string confirm, bool oldFieldInError, bool newFieldsInError)
        {
            var (dialog, _) = await OpenAsync<SetPasswordDialogViewModel>("rt1", new SetPasswordDialogOptions { IncludeOldPassword = oldPassword != null });
            var page = dialog.SetPasswordViewModel;
            (page.OldPassword, page.NewPassword, page.ConfirmNewPassword) = (oldPassword, newPassword, confirm);

            Assert.False(await page.TrySetPasswordAsync());

            Assert.Equal(oldFieldInError, page.OldPasswordState == "Error");
            Assert.Equal(newFieldsInError, page.NewPasswordsState == "Error");
            Assert.Equal("pw", (string)StandInNetwork.Current.FindSystem("rt1")["password"]);
        }

        /// <summary>
        /// A failure from the session is kept as OperationException, and once
        /// ResetPasswordErrorIndicators clears it the page has no errors and can try again.
        /// </summary>
        [Fact]
        public async Task SetPasswordErrorDoesNotBlockTheNextTry()
        {
            var (dialog, _) = await OpenAsync<SetPasswordDialogViewModel>("rt1", new SetPasswordDialogOptions { IncludeOldPassword = true });
            var page = dialog.SetPasswordViewModel;
            (page.OldPassword, page.NewPassword, page.ConfirmNewPassword) = ("pw", "b", "b");
            // Sets the flag on the object FindSystem returns, so FindTarget now treats rt1 as
            // offline and throws SYSTEM_NOT_FOUND.
            StandInNetwork.Current.FindSystem("rt1")["online"] = false;
            Assert.False(await page.TrySetPasswordAsync());
            Assert.Equal(ErrorCode.SYSTEM_NOT_FOUND, page.OperationException.ErrorCode);

            page.ResetPasswordErrorIndicators();
            StandInNetwork.Current.FindSystem("rt1")["online"] = true;

            Assert.False(page.HasErrors);
            Assert.True(await page.TrySetPasswordAsync());
        }

        /// <summary>
        /// The report is a zip with a single entry holding the target's state; it carries rt1's
        /// comment "Rack" but not its password as a quoted JSON string.
        /// </summary>
        [Fact]
        public async Task TechnicalReportWritesTheTargetStateAndCanClose()
        {
            var (dialog, _) = await OpenAsync<TechnicalReportViewModel>("rt1", null);
            Assert.True(dialog.CanBeginOperation);
            dialog.FilePath = NIPath.FromCurrentPlatformPath(Path.Combine(_folder, "report.zip"));
            var changed = new List<string>();
            dialog.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            await dialog.PerformSystemOperationAsync();

            Assert.Equal(MultistageDialogState.Succeeded, dialog.Operation.State);
            Assert.Contains(nameof(dialog.Operation), changed);
            Assert.True(dialog.CanClose);
            // After a success the dialog can close but cannot begin a second report.
            Assert.False(dialog.CanBeginOperation);
            var text = new StreamReader(ZipFile.OpenRead(dialog.FilePath.ToCurrentPlatformPath()).Entries.Single().Open()).ReadToEnd();
            Assert.Contains("Rack", text);
            Assert.DoesNotContain("\"pw\"", text);
        }

        /// <summary>
        /// Cases: a relative path and a name without extension are rejected as invalid, a path into
        /// a folder that does not exist is reported as such, and a ".zip" in the existing temp
        /// folder is valid.
        /// </summary>
        [Theory]
        [InlineData("relative.zip", false, "InvalidFileName")]
        [InlineData("noextension", true, "InvalidFileName")]
        [InlineData("missing/report.zip", true, "DirectoryMissing")]
        [InlineData("report.zip", true, "Valid")]
        public void ReportPathIsValidatedBeforeTheReportIsWritten(string path, bool absolute, string expected)
        {
            var dialog = new TechnicalReportViewModel();

            Assert.Equal(expected, dialog.ValidateFilePathStatus(NIPath.FromCurrentPlatformPath(absolute ? Path.Combine(_folder, path) : path)).ToString());
        }

        /// <summary>
        /// Exports rt1's configuration to a file, then imports it into rt2, which takes rt1's
        /// comment.
        /// </summary>
        [Fact]
        public async Task ExportedConfigurationImportsIntoAnotherTarget()
        {
            var file = Path.Combine(_folder, "config.nihwcfg");
            var (export, _) = await OpenAsync<ExportConfigurationViewModel>("rt1", ConfigurationOptions("rt1"));
            export.FilePath = NIPath.FromCurrentPlatformPath(file);
            await export.PerformSystemOperationAsync();
            Assert.Equal(MultistageDialogState.Succeeded, export.DialogState);

            var (import, _) = await OpenAsync<ImportConfigurationViewModel>("rt2", ConfigurationOptions("rt2"));
            // The import dialog starts out with the path of the file just exported, without the
            // test setting it.
            Assert.Equal(file, import.FilePath.ToCurrentPlatformPath());
            Assert.Equal(SystemFileOperationPathStatus.Valid, import.ValidateFilePathStatus(import.FilePath));
            await import.PerformSystemOperationAsync();

            Assert.Equal(MultistageDialogState.Succeeded, import.DialogState);
            Assert.True(import.CanClose);
            var target = StandInNetwork.Current.FindSystem("rt2");
            Assert.Equal("Rack", (string)target["comment"]);
            // rt2 keeps its empty password, so the import does not carry rt1's password over.
            Assert.Equal("", (string)target["password"]);
        }

        /// <summary>
        /// A file that is not a hardware configuration fails the import with a readable message,
        /// still lets the dialog close, and leaves rt2's comment as it was.
        /// </summary>
        [Fact]
        public async Task FailedImportShowsItsErrorAndCanClose()
        {
            var file = Path.Combine(_folder, "other.nihwcfg");
            File.WriteAllText(file, "not a configuration");
            var (import, _) = await OpenAsync<ImportConfigurationViewModel>("rt2", ConfigurationOptions("rt2"));
            import.FilePath = NIPath.FromCurrentPlatformPath(file);

            await import.PerformSystemOperationAsync();

            Assert.Equal(MultistageDialogState.Failed, import.Operation.State);
            Assert.Contains("not a hardware configuration file", import.ExceptionMessage);
            Assert.True(import.CanClose);
            Assert.Equal("Bench", (string)StandInNetwork.Current.FindSystem("rt2")["comment"]);
        }

        /// <summary>
        /// Adds "extra", turns "dist" into a disabled "main", and removes "extra", so both the
        /// dialog and rt1's JSON end with only "main".
        /// </summary>
        [Fact]
        public async Task ManageFeedsAddsModifiesAndRemovesTheTargetsFeeds()
        {
            var (dialog, _) = await OpenAsync<ManageFeedsDialogViewModel>("rt1", null);
            await dialog.QueryFeedsAsync();
            // Only reading the feeds does not start the dialog's operation; the changes below move
            // it to Succeeded.
            Assert.Equal(MultistageDialogState.NotStarted, dialog.Operation.State);

            await dialog.AddFeedAsync(new SoftwareFeed("extra", "http://127.0.0.1/extra", true, false));
            await dialog.ModifyFeedAsync(dialog.Feeds.Single(f => f.Name == "dist"), "dist", new SoftwareFeed("main", "http://127.0.0.1/main", false, true));
            await dialog.RemoveFeedAsync(dialog.Feeds.Single(f => f.Name == "extra"));

            Assert.Equal(new[] { "main" }, dialog.Feeds.Select(f => f.Name));
            var feed = (JObject)StandInNetwork.Current.FindSystem("rt1")["feeds"].Single();
            Assert.Equal(("main", false), ((string)feed["name"], (bool)feed["enabled"]));
            Assert.Equal(MultistageDialogState.Succeeded, dialog.Operation.State);
        }

        /// <summary>
        /// The access information starts with a stale password, so the log-in dialog opens; "bad"
        /// is rejected with an IncorrectPassword event, "pw" opens the session and closes the
        /// dialog with True, and the access information then keeps "pw".
        /// </summary>
        [Fact]
        public async Task LogInRetriesWithTheTypedPasswordAndCachesIt()
        {
            var access = Access("rt1", "stale");
            var strategy = new TypingStrategy("bad", "pw");

            using var session = await strategy.CreateWithProgressAsync(access, _container.GetExportedValue<ISystemConfigurationSessionFactory>());

            Assert.Equal("rt1", session.Hostname);
            Assert.Equal("pw", access.Password);
            Assert.Equal(new[] { "IncorrectPassword", "Closed:True" }, strategy.Events);
        }

        /// <summary>
        /// For rt1 the only typed password is wrong, the queue runs out and the strategy cancels,
        /// which surfaces as OperationCanceledException; for "down" the view model reaches its
        /// Error state and the factory's exception comes through. Either way the stale password is
        /// kept.
        /// </summary>
        [Theory]
        [InlineData("rt1", typeof(OperationCanceledException))]
        [InlineData("down", typeof(SystemConfigurationException))]
        public async Task LogInWithoutAnAcceptedPasswordOpensNoSession(string system, Type expected)
        {
            var access = Access(system, "stale");
            var strategy = new TypingStrategy("bad");

            await Assert.ThrowsAsync(expected, () => strategy.CreateWithProgressAsync(access, _container.GetExportedValue<ISystemConfigurationSessionFactory>()));

            Assert.Equal("stale", access.Password);
        }

        /// <summary>
        /// rt1's system resource reports the switch, so the pane shows its value; rt2 has no
        /// resources, so the switch is listed as hidden. Both panes show the eth0 address, the
        /// restart command and the comments.
        /// </summary>
        [Theory]
        [InlineData("rt1", "ForceSafeMode \"Force safe mode\" = True")]
        [InlineData("rt2", "ForceSafeMode \"Force safe mode\" (hidden: not reported)")]
        public void ConfigurationPaneShowsTheControllersSwitchesWhenReported(string system, string switchLine)
        {
            var controller = Controller(system);
            var context = new RecordingCommandPresentationContext(controller);

            foreach (var service in _container.BuildServices().GetServices<CommandContentService>(controller.Kind))
            {
                service.CreateConfigurationPaneCommandContent(context, controller);
            }

            Assert.Contains(context.Lines, l => l.Contains(switchLine));
            Assert.Contains(context.Lines, l => l.Contains("IpAddress0 \"IP address\": 127.0.0.1"));
            Assert.Contains(context.Commands, c => c == RemoteSystemManagementCommands.RestartSystem);
            Assert.Contains(context.Lines, l => l.Contains("Comments"));
        }

        [Fact]
        public async Task StartupSettingsDeployToTheControllerAndReadBack()
        {
            var controller = Controller("rt1");
            // LabVIEWProjectAccess is left null while the other two switches are set; read back
            // from a freshly built controller, it comes out true beside the two values that were
            // set.
            var viewModel = new EditStartupSettingsViewModel(controller) { ForceSafeMode = false, EnableEmbeddedUI = true, LabVIEWProjectAccess = null };

            await RemoteControllerCommandContentService.DeployStartupSettingsAsync(controller, viewModel, null);

            var read = new EditStartupSettingsViewModel(Controller("rt1"));
            Assert.Equal((false, true, true, false), (read.ForceSafeMode, read.EnableEmbeddedUI, read.LabVIEWProjectAccess, read.EnableConsoleOut));
        }

        /// <summary>
        /// rt2 reports no switches, so setting ForceSafeMode writes nothing and a fresh controller
        /// still reads it as null.
        /// </summary>
        [Fact]
        public async Task StartupSettingsWriteOnlySwitchesTheControllerReports()
        {
            var controller = Controller("rt2");

            await RemoteControllerCommandContentService.DeployStartupSettingsAsync(controller, new EditStartupSettingsViewModel(controller) { ForceSafeMode = true }, null);

            Assert.Null(new EditStartupSettingsViewModel(Controller("rt2")).ForceSafeMode);
        }

        /// <summary>
        /// The alert factory is bound to two definition types; for each, a new document gets the
        /// connect alert once, even though it is offered twice.
        /// </summary>
        [Fact]
        public void NewDocumentsOfEachBoundKindGetTheConnectAlertOnce()
        {
            var factory = _container.GetExportedValues<EnvoyServiceFactory>().Single(f => f is RemoteSystemOperationAlertProviderFactory);
            var kinds = factory.GetType().GetCustomAttributes<BindsToModelDefinitionTypeAttribute>().Select(a => a.DefinitionType).ToList();

            foreach (var kind in kinds)
            {
                var provider = (SystemDiagramAlertProvider)factory.Create();
                var document = new DefinitionDocument(kind);
                provider.AddAlertToNewDocumentIfNeeded(document);
                provider.AddAlertToNewDocumentIfNeeded(document);
                Assert.Equal(new[] { "RemoteSystemDialog.Connect" }, document.Alerts);
            }
            Assert.Equal(2, kinds.Count);
        }

        /// <summary>
        /// Calls the launcher's non-public ShowSoftwareDialog by reflection, with a presenter whose
        /// show action is the fake's ShowDialog, so no window is opened.
        /// </summary>
        private static MultistageDialogOperation Show(RemoteSystemDialogLauncher launcher, TestOperation provider, MultistageDialogState onClose)
        {
            provider.StateOnClose = onClose;
            var presenter = new RemoteSystemDialogPresenter(provider, provider.ShowDialog);
            return (MultistageDialogOperation)typeof(RemoteSystemDialogLauncher).GetMethod("ShowSoftwareDialog", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(launcher, new object[] { presenter });
        }

        /// <summary>
        /// The empty user name makes FindTarget skip the user check and compare only the password.
        /// </summary>
        private static SimpleRemoteSystemAccessInformation Access(string system, string password) =>
            new SimpleRemoteSystemAccessInformation(system, string.Empty, password, new RegisteredSystemAccessIdentifier(system));

        /// <summary>Creates the dialog's state provider as the launcher does, through its exported factory.</summary>
        private async Task<(T, SimpleRemoteSystemAccessInformation)> OpenAsync<T>(string system, object options)
            where T : IRemoteSystemDialogStateProvider
        {
            // Uses the target's current password so the factory's credential check passes when the
            // presenter opens its session.
            var access = Access(system, (string)StandInNetwork.Current.FindSystem(system)["password"]);
            var arguments = new ServiceAggregator();
            arguments.AttachService(options);
            // Dialogs that take no options get null arguments instead of an aggregator holding
            // null.
            var presenter = await _container.GetExportedValue<RemoteSystemDialogPresenterFactory<T>>().CreateDialogPresenterAsync(access, options == null ? null : arguments);
            return ((T)presenter.StateProvider, access);
        }

        private ExportImportConfigurationDialogOptions ConfigurationOptions(string system) =>
            new ExportImportConfigurationDialogOptions(new ConfigurationDialogSystem(system), new SystemDiagramFacade(Controller(system)));

        /// <summary>The system's controller with what discovery publishes from its bag.</summary>
        private SystemModelContent Controller(string system)
        {
            var target = StandInNetwork.Current.FindSystem(system);
            var controller = new SystemModelContent(system, new HardwareKind(), new ContentCurator(_container.GetExportedValue<NationalInstruments.Composition.ICompositionHost>())) { IsCatalogItemRoot = true };
            controller.SetValue(DiscoverySymbols.PersistentSystemId, system);
            controller.SetValue(DiscoverySymbols.IsSystemController, true);
            controller.SetValue(SystemDocumentCommands.UserComments, (string)target["comment"]);
            controller.Add(new SystemModelContent("eth0", new NetworkInterfaceKind())).SetValue(DiscoverySymbols.IpAddress, "127.0.0.1");
            var backEnd = new StandInSystemApiBackEnd(target, controller);
            foreach (var service in _container.BuildServices().GetServices<SystemApiResourceChangeService>(controller.Kind))
            {
                service.UpdateContentFromResource(backEnd, controller, backEnd.SystemResource, new DiscoveryModificationContext());
            }
            return controller;
        }

        /// <summary>
        /// A fake dialog state provider whose "dialog" only counts how often it was shown and moves
        /// State to StateOnClose.
        /// </summary>
        private sealed class TestOperation : IRemoteSystemDialogStateProvider
        {
            public TestOperation(RemoteSystemDialogTypes dialogType, string system = "rt1")
            {
                DialogType = dialogType;
                SystemIdentifier = new RegisteredSystemAccessIdentifier(system);
            }

            public MultistageDialogState State { get; set; }

            public MultistageDialogState StateOnClose { get; set; }

            public int Shown { get; private set; }

            public bool Disposed { get; private set; }

            /// <summary>
            /// Built anew on each read, so it always reflects State at that moment.
            /// </summary>
            public MultistageDialogOperation Operation => new MultistageDialogOperation(State);

            public RemoteSystemDialogTypes DialogType { get; }

            public RemoteSystemAccessIdentifier SystemIdentifier { get; }

            public string SystemName => SystemIdentifier.ToString();

            public void ShowDialog()
            {
                Shown++;
                State = StateOnClose;
            }

            public void Dispose() => Disposed = true;
        }

        /// <summary>The log-in strategy with the typed passwords in place of its dialog.</summary>
        private sealed class TypingStrategy : SessionCreationInteractionStrategy
        {
            /// <summary>
            /// The passwords to type, in order; the dialog stops typing when the queue is empty.
            /// </summary>
            private readonly Queue<string> _passwords;

            public TypingStrategy(params string[] passwords)
            {
                _passwords = new Queue<string>(passwords);
            }

            public List<string> Events { get; } = new List<string>();

            /// <summary>
            /// Runs synchronously in place of the window: it submits queued passwords until a
            /// session opens, the view model reaches Error, or the queue runs out, and cancels if
            /// no session was opened.
            /// </summary>
            protected override void ShowDialog(CreateSessionViewModel viewModel)
            {
                // Records the view model's state when a wrong password is reported, which the
                // log-in test expects to read "IncorrectPassword".
                viewModel.IncorrectPasswordSubmitted += (s, e) => Events.Add(viewModel.State.ToString());
                viewModel.CloseRequested += (s, e) => Events.Add("Closed:" + e.Result);
                while (viewModel.Session == null && viewModel.State != CreateSessionState.Error && _passwords.Count > 0)
                {
                    viewModel.Password = _passwords.Dequeue();
                    viewModel.SubmitPasswordAsync().GetAwaiter().GetResult();
                }
                if (viewModel.Session == null)
                {
                    viewModel.Cancel();
                }
            }
        }
    }
}
