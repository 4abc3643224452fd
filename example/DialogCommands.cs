// The remote-system dialogs and the controller's panes: what runs of them without WPF. The dialogs'
// windows cannot open here, so each command goes from the launcher's factory (the presenter is made,
// its window is not shown) through the view model to the stand-ins, as the window's buttons would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using NationalInstruments.Core;
using NationalInstruments.DataValues;
using NationalInstruments.Remote.SystemDiagram.Design;
using NationalInstruments.Remote.SystemManagement;
using NationalInstruments.Remote.SystemManagement.Skyline;
using NationalInstruments.Remote.SystemManagement.Software.View;
using NationalInstruments.Remote.SystemManagement.Software.ViewModel;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemManagement;
using NationalInstruments.SystemModel;
using Newtonsoft.Json.Linq;

namespace Example
{
    /// <summary>
    /// Console commands that drive the remote-system dialogs without their windows. Each command
    /// builds the dialog's state provider through the factory the launcher uses, then calls the
    /// view-model members that the dialog's buttons would call. The system name argument is
    /// resolved through Target against the session's network.
    /// </summary>
    internal static class DialogCommands
    {
        [Command("operation", "show <system> <DialogType> <State> | set <system> <DialogType> <State> | resume <system> <DialogType> | query <system> | cleanup [<system> <DialogType>] - the launcher's cache of dialogs, with a state provider whose operation this sets")]
        private static async Task Operation(Session session, string[] args)
        {
            var launcher = session.Get<IRemoteSystemDialogLauncher>();
            var query = session.Get<IRemoteSystemOperationStateQuery>();
            // A null identifier only matters to "cleanup", which then cleans every completed
            // operation instead of one.
            var identifier = args.Length > 1 ? new RegisteredSystemAccessIdentifier(args[1]) : null;
            // Enum.Parse throws ArgumentException for a name that is not a member. None is used
            // when no type is given, as for "query" or a bare "cleanup".
            var type = args.Length > 2 ? Enum.Parse<RemoteSystemDialogTypes>(args[2]) : RemoteSystemDialogTypes.None;
            switch (args[0])
            {
                case "show":
                    // The console stands in for the dialog: it "shows", then leaves the operation in the given state.
                    var provider = new ExampleOperation(type, identifier) { StateOnClose = Enum.Parse<MultistageDialogState>(args[3]) };
                    // ShowConsoleDialog is the presenter's show action, so "showing" the dialog
                    // just moves the provider's State to StateOnClose.
                    var presenter = new RemoteSystemDialogPresenter(provider, provider.ShowConsoleDialog);
                    // ShowSoftwareDialog is not public and is reached by reflection on the
                    // concrete RemoteSystemDialogLauncher. The session's launcher must be of that
                    // type for Invoke to accept it.
                    var shown = (MultistageDialogOperation)typeof(RemoteSystemDialogLauncher).GetMethod("ShowSoftwareDialog", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(launcher, new object[] { presenter });
                    // Checking the cache afterwards shows whether the launcher kept the provider
                    // for the state the console dialog closed in.
                    Console.WriteLine($"  the launcher returned {shown.State}; cached: {query.TryGetInProgressOperation(type, identifier, out _)}");
                    break;
                case "set":
                    // The cached provider has to be one that "show" put there, since only
                    // ExampleOperation has a settable State.
                    query.TryGetInProgressOperation(type, identifier, out var cached);
                    ((ExampleOperation)cached).State = Enum.Parse<MultistageDialogState>(args[3]);
                    // Operation builds a new MultistageDialogOperation from State on each read, so
                    // this prints the state just assigned.
                    Console.WriteLine($"  {type} on {args[1]} is now {cached.Operation.State}");
                    break;
                case "resume":
                    // Any type other than ManageSoftware or FormatDisk, None included, resumes the
                    // firmware update dialog.
                    var resumed = type switch
                    {
                        RemoteSystemDialogTypes.ManageSoftware => await launcher.ShowHiddenManageSoftwareDialogAsync(identifier),
                        RemoteSystemDialogTypes.FormatDisk => await launcher.ShowHiddenFormatDiskDialogAsync(identifier),
                        _ => await launcher.ShowHiddenFirmwareUpdateDialogAsync(identifier),
                    };
                    Console.WriteLine($"  resuming returned {resumed.State}; cached: {query.TryGetInProgressOperation(type, identifier, out _)}");
                    break;
                case "query":
                    // The three flags are combined so one call asks whether any of these kinds is
                    // in progress on the system.
                    var all = RemoteSystemDialogTypes.ManageSoftware | RemoteSystemDialogTypes.FormatDisk | RemoteSystemDialogTypes.FirmwareUpdate;
                    Console.WriteLine($"  operation in progress on {args[1]}: {query.IsOperationInProgress(all, identifier)}");
                    // Lists every hidden provider in the cache, whatever system was given.
                    query.TryGetInProgressOperations(out var providers);
                    foreach (var p in providers)
                    {
                        Console.WriteLine($"  hidden: {p.DialogType} on {p.SystemName}: {p.Operation.State}");
                    }
                    break;
                case "cleanup":
                    if (identifier == null)
                    {
                        query.CleanupCompletedOperations();
                    }
                    else
                    {
                        query.CleanupCompletedOperation(type, identifier);
                    }
                    query.TryGetInProgressOperations(out var left);
                    // DefaultIfEmpty makes an empty cache print "none" rather than nothing.
                    Console.WriteLine($"  left: {string.Join(", ", left.Select(p => $"{p.DialogType} on {p.SystemName} ({p.Operation.State})").DefaultIfEmpty("none"))}");
                    break;
            }
        }

        [Command("set-password", "<system> <new> <confirm> [old] - sets the administrator password through the set-password dialog's view models (with [old], the dialog asks for the old password)")]
        private static async Task SetPassword(Session session, string[] args)
        {
            var options = new ServiceAggregator();
            // IncludeOldPassword is true only when a fourth argument (the old password) is given.
            // The options reach the dialog through the aggregator passed to the factory.
            options.AttachService(new SetPasswordDialogOptions { IncludeOldPassword = args.Length > 3 });
            var dialog = (SetPasswordDialogViewModel)await PresenterAsync<SetPasswordDialogViewModel>(session, args[0], options);
            Console.WriteLine($"  dialog: {dialog.Title}; {dialog.SetPasswordViewModel.Message}");
            var page = dialog.SetPasswordViewModel;
            page.NewPassword = args[1];
            page.ConfirmNewPassword = args[2];
            // With no old password argument the field is set to null, matching a dialog that does
            // not ask for it.
            page.OldPassword = args.Length > 3 ? args[3] : null;
            // The outcome is shown three ways: the returned result, the page's Message and
            // OperationException, and the validation states of the old and new password fields.
            var result = await page.TrySetPasswordAsync();
            Console.WriteLine($"  set: {result}; message: {page.Message}; error: {page.OperationException?.FormatUserVisibleMessage() ?? "none"}; old field {page.OldPasswordState}, new fields {page.NewPasswordsState}");
            // Reads the password back from the target's JSON record, so the change shows as the
            // system itself holds it.
            Console.WriteLine($"  password of {args[0]} is now \"{(string)Target(session, args[0])["password"]}\"");
            dialog.Dispose();
        }

        [Command("report", "<system> <path.zip|path.html> - writes a technical report through the report dialog's view model")]
        private static async Task Report(Session session, string[] args)
        {
            // The report dialog takes no options, so null is passed to the factory.
            var dialog = (TechnicalReportViewModel)await PresenterAsync<TechnicalReportViewModel>(session, args[0], null);
            await RunFileOperationAsync(dialog, args[1]);
            Console.WriteLine($"  error: {dialog.ExceptionMessage ?? "none"}");
            dialog.Dispose();
        }

        [Command("export-config", "<system> <path> - exports the system's hardware configuration through the export dialog's view model")]
        private static async Task ExportConfig(Session session, string[] args)
        {
            // Export and import both need ConfigurationOptions, which carries the system's host
            // name and the diagram of a freshly built controller.
            var dialog = (ExportConfigurationViewModel)await PresenterAsync<ExportConfigurationViewModel>(session, args[0], ConfigurationOptions(session, args[0]));
            // SystemOptions is what the dialog's system box would list; SystemName is the entry
            // chosen from the options.
            Console.WriteLine($"  system box: {string.Join(", ", dialog.SystemOptions)} (selected {dialog.SystemName})");
            await RunFileOperationAsync(dialog, args[1]);
            Console.WriteLine($"  error: {dialog.ExceptionMessage ?? "none"}");
        }

        [Command("import-config", "<system> <path> - imports a hardware configuration file through the import dialog's view model and the host's import dialog")]
        private static async Task ImportConfig(Session session, string[] args)
        {
            var dialog = (ImportConfigurationViewModel)await PresenterAsync<ImportConfigurationViewModel>(session, args[0], ConfigurationOptions(session, args[0]));
            await RunFileOperationAsync(dialog, args[1]);
            Console.WriteLine($"  error: {dialog.ExceptionMessage ?? "none"}");
        }

        [Command("feeds", "<system> [add <name> <uri> | modify <name> <new name> <uri> | remove <name>] - lists or changes the system's feeds through the Manage Feeds view model")]
        private static async Task Feeds(Session session, string[] args)
        {
            // args[1] is optional. Without it the command only lists the feeds.
            var dialog = (ManageFeedsDialogViewModel)await PresenterAsync<ManageFeedsDialogViewModel>(session, args[0], null);
            Console.WriteLine($"  dialog: {dialog.Title}");
            // Feeds must be queried first, so dialog.Feeds holds the system's feeds before the
            // lookups by name below.
            await dialog.QueryFeedsAsync();
            try
            {
                switch (args.ElementAtOrDefault(1))
                {
                    case "add":
                        // The new feed is built from the name and URI arguments with the same two
                        // flags used for every feed this command builds.
                        await dialog.AddFeedAsync(new SoftwareFeed(args[2], args[3], true, false));
                        break;
                    case "modify":
                        // When no feed is named args[2], a new FeedViewModel with an empty URI is
                        // passed, so the call is still made. Any SystemConfigurationException it
                        // throws is reported by the catch below.
                        await dialog.ModifyFeedAsync(dialog.Feeds.FirstOrDefault(f => f.Name == args[2]) ?? new FeedViewModel(new SoftwareFeed(args[2], string.Empty, true, false)), args[2], new SoftwareFeed(args[3], args[4], true, false));
                        break;
                    case "remove":
                        await dialog.RemoveFeedAsync(dialog.Feeds.FirstOrDefault(f => f.Name == args[2]) ?? new FeedViewModel(new SoftwareFeed(args[2], string.Empty, true, false)));
                        break;
                }
            }
            catch (SystemConfigurationException e)
            {
                Console.WriteLine($"  failed with {e.ErrorCode}: {e.FormatUserVisibleMessage()}");
            }
            foreach (var feed in dialog.Feeds)
            {
                Console.WriteLine($"  {feed.Name} {feed.Uri} enabled={feed.IsEnabled} trusted={feed.IsTrusted}");
            }
            Console.WriteLine($"  operation: {dialog.Operation.State}");
            dialog.Dispose();
        }

        [Command("login", "<system> <cached password> [typed password]... - opens a session; when the password is rejected, the log-in view model takes the typed ones in turn (the console stands in for its dialog)")]
        private static async Task Login(Session session, string[] args)
        {
            // args[1] is the password the access information starts with. Every later argument is
            // typed into the log-in view model in order.
            var target = Target(session, args[0]);
            var access = new SimpleRemoteSystemAccessInformation((string)target["hostName"], string.Empty, args[1], new RegisteredSystemAccessIdentifier((string)target["id"]));
            var strategy = new ConsoleLoginStrategy(args.Skip(2));
            try
            {
                // The using declaration disposes the opened session when the try block ends.
                using var opened = await strategy.CreateWithProgressAsync(access, session.Get<ISystemConfigurationSessionFactory>());
                // Printing access.Password after the call shows whether creating the session
                // changed the cached password.
                Console.WriteLine($"  session to {opened.Hostname}; the cached password is now \"{access.Password}\"");
            }
            catch (Exception e) when (e is OperationCanceledException || e is SystemConfigurationException)
            {
                Console.WriteLine($"  no session: {e.Message}");
            }
        }

        [Command("pane", "<system> - the configuration pane content of the system's controller")]
        private static Task Pane(Session session, string[] args)
        {
            var controller = Controller(session, args[0]);
            // The recording context collects into Lines whatever the content services put in the
            // pane.
            var context = new RecordingCommandPresentationContext(controller);
            // Each CommandContentService that the process service builders register for the
            // controller's kind adds its part of the pane.
            foreach (var service in Services<CommandContentService>(session, controller.Kind))
            {
                service.CreateConfigurationPaneCommandContent(context, controller);
            }
            context.Lines.ForEach(l => Console.WriteLine("  " + l));
            return Task.CompletedTask;
        }

        [Command("startup-settings", "<system> <six values: true|false|-> - deploys the startup switches (safe mode, console out, no RT app, no FPGA app, project access, embedded UI; - = unchanged) as the dialog's OK does, then reads them back")]
        private static async Task StartupSettings(Session session, string[] args)
        {
            var controller = Controller(session, args[0]);
            var viewModel = new EditStartupSettingsViewModel(controller);
            // "-" becomes null, meaning unchanged. At least six values must follow the system, or
            // the indexing below throws. For example, "true - false - - true" gives [true, null,
            // false, null, null, true].
            var values = args.Skip(1).Select(a => a == "-" ? (bool?)null : bool.Parse(a)).ToArray();
            (viewModel.ForceSafeMode, viewModel.EnableConsoleOut, viewModel.DisableRTStartupApp, viewModel.DisableFpgaStartupApp, viewModel.LabVIEWProjectAccess, viewModel.EnableEmbeddedUI) =
                (values[0], values[1], values[2], values[3], values[4], values[5]);
            await RemoteControllerCommandContentService.DeployStartupSettingsAsync(controller, viewModel, null);
            // The read-back uses a controller rebuilt from the target, so it shows what deployment
            // wrote to the system rather than the view model in memory.
            var read = new EditStartupSettingsViewModel(Controller(session, args[0]));
            Console.WriteLine($"  read back: safe mode={read.ForceSafeMode}, console out={read.EnableConsoleOut}, no RT app={read.DisableRTStartupApp}, no FPGA app={read.DisableFpgaStartupApp}, project access={read.LabVIEWProjectAccess}, embedded UI={read.EnableEmbeddedUI}");
        }

        [Command("quick-fix", "<system> - the messages of the system's controller and their quick fixes; the blank-password message's Set Password runs up to its window, which needs WPF")]
        private static async Task QuickFix(Session session, string[] args)
        {
            var controller = Controller(session, args[0]);
            // PrintWarnings prints the controller's messages and returns the reporter whose
            // Warnings are checked below.
            var reporter = LocalAndHardwareCommands.PrintWarnings(session, LocalAndHardwareCommands.Build<IProcessServiceBuilder>(session), controller);
            var context = new RecordingCommandPresentationContext(controller);
            try
            {
                // Each exported PushCommandContent adds its application content to the recording
                // context.
                foreach (var provider in session.Container.GetExportedValues<PushCommandContent>())
                {
                    provider.CreateApplicationContent(context);
                }
            }
            catch (TypeInitializationException e) when (e.InnerException is System.IO.FileNotFoundException)
            {
                // The provider's fix-it image is a WPF ImageSource, made when the provider is first used.
                Console.WriteLine($"  the messages pane provider needs WPF: {e.InnerException.Message.Split(',')[0]}");
            }
            // The Set Password quick fix is only tried when the blank-password warning is among
            // the controller's messages.
            if (!reporter.Warnings.Any(w => w.Message == RemoteSystemErrorProvider.TargetHasBlankPasswordWarning))
            {
                return;
            }
            try
            {
                // SetPasswordAsync prepares the dialog before its window is created. When the
                // window needs WPF, the call throws FileNotFoundException.
                await RemoteSystemManagementCommands.SetPasswordAsync(controller);
            }
            catch (System.IO.FileNotFoundException e)
            {
                // Only the text before the first comma of the exception message is printed.
                Console.WriteLine($"  Set Password: the window needs WPF: {e.Message.Split(',')[0]}");
            }
            // The prepared Set Password dialog is looked up in the launcher's in-progress cache
            // under the controller's persistent system id.
            var identifier = new RegisteredSystemAccessIdentifier(DiscoveryUtilities.GetPersistentSystemIdForContent(controller));
            if (session.Get<IRemoteSystemOperationStateQuery>().TryGetInProgressOperation(RemoteSystemDialogTypes.SetPassword, identifier, out var dialog))
            {
                Console.WriteLine($"  Set Password prepared: {((SetPasswordDialogViewModel)dialog).Title}: {((SetPasswordDialogViewModel)dialog).SetPasswordViewModel.Message}");
            }
        }

        [Command("restart-system", "<system> - the configuration pane's Restart command, through the system's discovery back end")]
        private static async Task RestartSystem(Session session, string[] args)
        {
            var backEnd = await SkylineCommands.BackEndAsync(session, args[0]);
            ((DiscoveryManager)session.Get<IDiscoveryManager>()).AddBackEndService(backEnd.PersistentSystemId, backEnd);
            await RemoteSystemManagementCommands.RestartSystemAsync(Controller(session, args[0]), null);
        }

        [Command("alerts", "- the alerts a new document of each kind the alert provider binds to gets")]
        private static Task Alerts(Session session, string[] args)
        {
            // Only the envoy service factories whose ServiceType metadata is
            // SystemDiagramAlertProvider are used.
            foreach (var factory in session.Container.GetExports<EnvoyServiceFactory, IDictionary<string, object>>()
                .Where(e => (Type)e.Metadata["ServiceType"] == typeof(SystemDiagramAlertProvider)).Select(e => e.Value))
            {
                // Each BindsToModelDefinitionType attribute on a factory gets a fresh provider and
                // a fresh document of that definition type.
                foreach (var binding in factory.GetType().GetCustomAttributes<BindsToModelDefinitionTypeAttribute>())
                {
                    var provider = (SystemDiagramAlertProvider)factory.Create();
                    // The provider's Host is set before use, from the session's host.
                    provider.Host = session.Host;
                    var document = new DefinitionDocument(binding.DefinitionType);
                    provider.AddAlertToNewDocumentIfNeeded(document);
                    Console.WriteLine($"  new {document.DefinitionType}: alerts {string.Join(", ", document.Alerts)}");
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>Creates the dialog's state provider through the factory the launcher uses, without showing its window.</summary>
        private static async Task<IRemoteSystemDialogStateProvider> PresenterAsync<T>(Session session, string system, IQueryService options)
            where T : IRemoteSystemDialogStateProvider
        {
            var target = Target(session, system);
            // The access information is built from the target's host name, password and id. The
            // same arguments are used in Login, except that the password there comes from the
            // command line.
            var access = new SimpleRemoteSystemAccessInformation((string)target["hostName"], string.Empty, (string)target["password"], new RegisteredSystemAccessIdentifier((string)target["id"]));
            // The factory is resolved from the session for T. The caller casts the returned
            // StateProvider back to T.
            var presenter = await session.Get<RemoteSystemDialogPresenterFactory<T>>().CreateDialogPresenterAsync(access, options);
            return presenter.StateProvider;
        }

        /// <summary>Does what the file-operation dialog's Begin button does, for a path typed in it.</summary>
        private static async Task RunFileOperationAsync(SystemFileOperationViewModelBase dialog, string path)
        {
            // A relative path is resolved against the current directory before it is converted to
            // the platform path type.
            dialog.FilePath = NIPath.FromCurrentPlatformPath(System.IO.Path.GetFullPath(path));
            var status = dialog.ValidateFilePathStatus(dialog.FilePath);
            Console.WriteLine($"  {dialog.DialogTitle}: {dialog.FilePath} is {status}; can begin: {dialog.CanBeginOperation}");
            // The operation runs only for a Valid path. For any other status, only the status and
            // the final dialog state are printed.
            if (status == SystemFileOperationPathStatus.Valid)
            {
                await dialog.PerformSystemOperationAsync();
            }
            Console.WriteLine($"  state: {dialog.DialogState}; can close: {dialog.CanClose}");
        }

        /// <summary>The options the launcher passes: the system and the diagram its controller is on.</summary>
        private static IQueryService ConfigurationOptions(Session session, string system)
        {
            var options = new ServiceAggregator();
            // The dialog system is named by the target's host name, and the diagram wraps a newly
            // built controller for the same system.
            options.AttachService(new ExportImportConfigurationDialogOptions(new ConfigurationDialogSystem((string)Target(session, system)["hostName"]), new SystemDiagramFacade(Controller(session, system))));
            return options;
        }

        /// <summary>
        /// Throws ArgumentException when the network has no system by that name, so every command
        /// fails before touching a dialog.
        /// </summary>
        internal static JObject Target(Session session, string system) => session.Network.FindSystem(system) ?? throw new ArgumentException("no system " + system);

        /// <summary>The services the process service builders register for the kind.</summary>
        private static IEnumerable<TService> Services<TService>(Session session, ProcessKind kind) =>
            LocalAndHardwareCommands.Build<IProcessServiceBuilder>(session).GetServices<TService>(kind);

        /// <summary>
        /// The system's controller as discovery publishes it: id, comments, addresses, and what the
        /// registered System API services write from its bag (password state, startup switches).
        /// </summary>
        private static SystemModelContent Controller(Session session, string system)
        {
            var target = Target(session, system);
            // The controller is marked as a catalog item root and is built fresh on each call.
            var controller = new SystemModelContent((string)target["hostName"], new HardwareKind(), new ContentCurator(session.Host)) { IsCatalogItemRoot = true };
            controller.SetValue(DiscoverySymbols.PersistentSystemId, (string)target["id"]);
            controller.SetValue(DiscoverySymbols.IsSystemController, true);
            controller.SetValue(DiscoverySymbols.HardwareAlias, (string)target["hostName"]);
            controller.SetValue(SystemDocumentCommands.UserComments, (string)target["comment"]);
            // A target without ipAddresses gets no network interface children.
            foreach (var address in target["ipAddresses"] ?? new JArray())
            {
                // Each address becomes a child network interface whose IpAddress value is that
                // address.
                controller.Add(new SystemModelContent("network interface", new NetworkInterfaceKind())).SetValue(DiscoverySymbols.IpAddress, (string)address);
            }
            var backEnd = new StandInSystemApiBackEnd(target, controller);
            // Each SystemApiResourceChangeService registered for the hardware kind writes from the
            // back end's system resource into the controller. This is what fills in the password
            // state and startup switches.
            foreach (var service in Services<SystemApiResourceChangeService>(session, controller.Kind))
            {
                service.UpdateContentFromResource(backEnd, controller, backEnd.SystemResource, new DiscoveryModificationContext());
            }
            return controller;
        }

        /// <summary>A dialog's state provider whose operation the example sets.</summary>
        private sealed class ExampleOperation : IRemoteSystemDialogStateProvider
        {
            /// <summary>
            /// identifier must not be null, since its Value becomes SystemName. "show" with no
            /// system argument would fail here.
            /// </summary>
            public ExampleOperation(RemoteSystemDialogTypes dialogType, RegisteredSystemAccessIdentifier identifier)
            {
                DialogType = dialogType;
                SystemIdentifier = identifier;
                SystemName = identifier.Value;
            }

            /// <summary>
            /// Settable so that "set" can move a cached operation to another state.
            /// </summary>
            public MultistageDialogState State { get; set; }

            /// <summary>The state the operation is in when the dialog is first closed.</summary>
            public MultistageDialogState? StateOnClose { get; set; }

            /// <summary>
            /// A new operation object is made from State on each read, so readers always see the
            /// current State.
            /// </summary>
            public MultistageDialogOperation Operation => new MultistageDialogOperation(State);

            public RemoteSystemDialogTypes DialogType { get; }

            public RemoteSystemAccessIdentifier SystemIdentifier { get; }

            public string SystemName { get; }

            /// <summary>The console in place of the dialog's window.</summary>
            public void ShowConsoleDialog()
            {
                // StateOnClose applies only to the first show and is then cleared, so a later show
                // (a resume) keeps whatever State holds.
                State = StateOnClose ?? State;
                StateOnClose = null;
                Console.WriteLine($"  [dialog] {DialogType} on {SystemName} shown; closed with its operation {State}");
            }

            /// <summary>
            /// Disposal only prints, which shows on the console when the launcher disposes a cached
            /// dialog.
            /// </summary>
            public void Dispose() => Console.WriteLine($"  [launcher] disposed {DialogType} on {SystemName}");
        }

        /// <summary>The log-in strategy with the console in place of its dialog: each typed password is submitted in turn, then the dialog is closed.</summary>
        private sealed class ConsoleLoginStrategy : SessionCreationInteractionStrategy
        {
            /// <summary>
            /// The typed passwords, consumed front to back, one per submission.
            /// </summary>
            private readonly Queue<string> _passwords;

            public ConsoleLoginStrategy(IEnumerable<string> passwords)
            {
                _passwords = new Queue<string>(passwords);
            }

            /// <summary>
            /// Runs the log-in exchange synchronously in place of the dialog.
            /// </summary>
            protected override void ShowDialog(CreateSessionViewModel viewModel)
            {
                // The handler prints each rejection that the view model reports.
                viewModel.IncorrectPasswordSubmitted += (s, e) => Console.WriteLine("  [log-in dialog] incorrect password");
                Console.WriteLine($"  [log-in dialog] {viewModel.State}: {viewModel.Message}");
                // Stops at the first of three events: a session exists, the view model is in
                // Error, or the typed passwords run out.
                while (viewModel.Session == null && viewModel.State != CreateSessionState.Error && _passwords.Count > 0)
                {
                    viewModel.Password = _passwords.Dequeue();
                    Console.WriteLine($"  [log-in dialog] typed \"{viewModel.Password}\"");
                    // ShowDialog returns void, so each submission is waited for by blocking before
                    // the loop checks the view model's state again.
                    viewModel.SubmitPasswordAsync().GetAwaiter().GetResult();
                }
                if (viewModel.Session == null)
                {
                    Console.WriteLine($"  [log-in dialog] closed in {viewModel.State}");
                    // With no session, the dialog is canceled, as closing its window would do.
                    viewModel.Cancel();
                }
            }
        }
    }
}
