// Commands of the local machine and network hardware part: this computer's installed software, error
// code text, caching a system's connection, what the localhost builder publishes, opening a technical
// support report, hardware found without the systems-management service, what the builders register
// and write for a controller, the software a real-time target requires, and the feature toggles.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.CommonModel;
using NationalInstruments.Composition;
using NationalInstruments.Controls.Shell;
using NationalInstruments.Core;
using NationalInstruments.PackageManagement;
using NationalInstruments.Remote.SystemDiagram.Design;
using NationalInstruments.Remote.SystemManagement;
using NationalInstruments.Restricted.FeatureToggles;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemDiagram.SourceModel;
using NationalInstruments.SystemManagement;
using NationalInstruments.SystemManagement.Catalog;
using NationalInstruments.SystemModel;
using Newtonsoft.Json.Linq;

namespace Example
{
    /// <summary>
    /// Console commands that exercise the local-machine and network-hardware services taken from
    /// the session's container, each printing what it gets back. Several rebuild in small form what
    /// the host does. Build runs exported process service builders into a recording
    /// ProcessServiceBuilderHelper. Controller and PlaceHardware make a controller content with
    /// children and a back end. Change services write into a shared DiscoveryModificationContext,
    /// and PrintRegistrations, PrintWrites and PrintWarnings report the result. SkylineCommands
    /// reuses Build and the three Print helpers. Arguments arrive already split on spaces by
    /// Program's command loop, and a missing one throws, which that loop prints as an error.
    /// </summary>
    internal static class LocalAndHardwareCommands
    {
        [Command("local-software", "- lists the software installed on this computer")]
        private static async Task LocalSoftware(Session session, string[] args)
        {
            // The query status is printed first, then one line per package the accessor returned.
            var (status, packages) = await session.Get<ILocalSoftwarePackageAccessor>().GetInstalledSoftwarePackagesAsync();
            Console.WriteLine($"  query: {status}");
            foreach (var package in packages)
            {
                Console.WriteLine($"  {package.Name} {package.PackageVersion} - {package.ShortDescription}");
            }
        }

        [Command("error-text", "<code> - the text of a System Configuration error code (decimal or 0x hex)")]
        private static Task ErrorText(Session session, string[] args)
        {
            // A "0x" prefix in any case is parsed as unsigned hex and reinterpreted as a signed
            // int, so codes with the top bit set still fit: "0xFFFFFFFF" gives 4294967295, then
            // -1. Without the prefix the text is parsed as signed decimal, so "-1" gives the same
            // code. Unparsable text throws FormatException, which the command loop reports.
            var code = args[0].StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? unchecked((int)uint.Parse(args[0].Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture))
                : int.Parse(args[0], CultureInfo.InvariantCulture);
            Console.WriteLine("  " + session.Get<IErrorCodeResolver>().ResolveErrorCodeToString(code));
            return Task.CompletedTask;
        }

        [Command("cache-system", "<address> <user> [password] - caches how to reach the system on this computer")]
        private static async Task CacheSystem(Session session, string[] args)
        {
            // The password is optional and becomes an empty string when left out.
            var access = new SimpleRemoteSystemAccessInformation(args[0], args[1], args.Length > 2 ? args[2] : string.Empty, RemoteSystemAccessIdentifier.NoSystem);
            // The session stays open while the cache manager reads it and is disposed when the
            // command returns.
            using var remoteSession = await session.Get<ISystemConfigurationSessionFactory>().CreateSystemSessionAsync(access);
            await session.Get<IRemoteSystemCacheManager>().AddOrUpdateCachedSystemAsync(remoteSession);
            // The printed list is read from the cachedSystems entry of this computer's network
            // JSON, not from anything the cache manager returns.
            PrintCachedSystems(session);
        }

        [Command("forget-system", "<host name> - removes the cached system from this computer")]
        private static async Task ForgetSystem(Session session, string[] args)
        {
            // Removal is by host name; the list printed afterwards shows whether the entry left
            // this computer's network JSON.
            await session.Get<IRemoteSystemCacheManager>().RemoveCachedSystemAsync(args[0]);
            PrintCachedSystems(session);
        }

        [Command("localhost-model", "- shows what the localhost builder registers and publishes on this computer's controller")]
        private static async Task LocalhostModel(Session session, string[] args)
        {
            // OfType keeps only builders assignable to the localhost builder type, so the
            // registrations shown are that builder's alone.
            var helper = Build<LocalhostProcessServiceBuilder>(session);
            PrintRegistrations(helper);
            // The controller carries the local system id and the host's composition, as the one
            // the host keeps for this computer.
            var controller = Controller(DiscoveryUtilities.LocalSystemId, session.Host);
            var backEnd = new StandInSystemApiBackEnd(session.Network.ThisComputer, controller);
            // Installed software is queried and awaited before any change service below reads the
            // back end.
            await backEnd.QueryInstalledSoftwareAsync(session.Get<ILocalSoftwarePackageAccessor>());
            var context = new DiscoveryModificationContext();
            // Services are chosen by the controller's kind; each writes into the one shared
            // context, which PrintWrites then lists.
            foreach (var service in helper.GetServices<SystemApiResourceChangeService>(controller.Kind))
            {
                service.UpdateContentFromResource(backEnd, controller, backEnd.SystemResource, context);
            }
            PrintWrites(context);
        }

        [Command("view-report", "- runs Tools > View Technical Support Report (the file dialog reads the .zip path from the next line)")]
        private static async Task ViewReport(Session session, string[] args)
        {
            ((ShellRelayCommand)ToolsMenuCommands.ViewTechnicalSupportReport).Execute(null, session.Host, new DocumentEditSite());
            // Awaited before the selection is read, so the tasks AsyncHelpers tracks as ignored
            // have completed first.
            await AsyncHelpers.WhenIgnoredTasksCompleteAsync();
            // The selection can be null; the next line prints that case instead of the system's
            // details.
            var selected = LiveSystemUtilities.FindLiveSystemDefinition(session.Host).SelectedSystem;
            Console.WriteLine(selected == null ? "  no system selected" : $"  selected {selected.PersistentSystemId}: {selected.HostName}, {selected.ProductName}, {selected.OperatingSystemArchitecture}, {selected.ConnectionState}");
            // Only a report-backed system has a directory and session to inspect; any other
            // selection ends after the summary line.
            if (selected is FileBackedRemoteSystem report)
            {
                // Every file under the directory, searched recursively, printed as a path relative
                // to that directory.
                Console.WriteLine($"  expanded into {report.Directory}: {string.Join(", ", System.IO.Directory.GetFiles(report.Directory, "*", System.IO.SearchOption.AllDirectories).Select(f => System.IO.Path.GetRelativePath(report.Directory, f)))}");
                Console.WriteLine($"  installed software in the report: {string.Join(", ", await report.Session.GetInstalledSoftwareComponentsAsync())}");
            }
        }

        [Command("close-report", "- tells the coordinator the selected report's connection is lost, which disposes it")]
        private static async Task CloseReport(Session session, string[] args)
        {
            var definition = LiveSystemUtilities.FindLiveSystemDefinition(session.Host);
            // Anything other than a report-backed selection, including no selection, ends the
            // command without notifying the coordinator.
            if (!(definition.SelectedSystem is FileBackedRemoteSystem report))
            {
                Console.WriteLine("  no report is selected");
                return;
            }
            await session.Get<IRemoteSystemStateCoordinator>().NotifyConnectionLostAsync(report.PersistentSystemId);
            // The three checks after the notification show its effect: whether the manager still
            // lists this same object, whether the report's folder is still on disk, and whether
            // the status tracker still sees an operation for its id.
            Console.WriteLine($"  {report.PersistentSystemId}: listed {session.Get<IRemoteSystemsManager>().RemoteSystems.Contains(report)}, folder exists {System.IO.Directory.Exists(report.Directory)}, operation running {DeploymentOperationStatusTracker.Instance.IsOperationInProgress(report.PersistentSystemId)}");
        }

        [Command("discovered-hardware", "- refreshes the hardware manager and lists the network hardware found without the systems-management service")]
        private static async Task DiscoveredHardware(Session session, string[] args)
        {
            // The manager is initialized before the discovery is re-subscribed and the hardware is
            // refreshed.
            await session.Get<IRemoteSystemsManager>().InitializeIfNeededAsync();
            var discovery = session.Get<INetworkHardwareDiscovery>();
            // The unsubscribe comes before the subscribe, so repeated runs of this command
            // re-subscribe rather than only adding another subscription.
            discovery.UnsubscribeFromDiscoveryEvents();
            discovery.SubscribeToDiscoveryEvents();
            // The hardware listed below is whatever the discovery holds once this refresh returns.
            await session.Get<IReadOnlyLocalHardwareManager>().RefreshAllAsync(false);
            foreach (var hardware in discovery.DiscoveredHardware)
            {
                Console.WriteLine("  " + hardware);
            }
        }

        [Command("hardware-at", "<address> <user> [password] - looks for hardware at the address")]
        private static async Task HardwareAt(Session session, string[] args)
        {
            // The password is optional and passed as an empty string; each item found prints on
            // its own line.
            var found = await session.Get<INetworkHardwareDiscovery>().GetHardwareAtAddressAsync(args[0], args[1], args.Length > 2 ? args[2] : string.Empty);
            foreach (var hardware in found)
            {
                Console.WriteLine("  " + hardware);
            }
        }

        [Command("hardware-model", "<system> - what the builders register and write for the system's controller, and the warnings on it")]
        private static Task HardwareModel(Session session, string[] args)
        {
            // The system's JSON object supplies the id, safeMode and bootDetails entries used
            // below.
            var target = DialogCommands.Target(session, args[0]);
            // With the interface itself as the type, every exported builder runs into one helper,
            // so all their services are available here.
            var helper = Build<IProcessServiceBuilder>(session);
            PrintRegistrations(helper);
            // PlaceHardware fills the creation context's associations, which the loop below walks.
            var (controller, backEnd, creationContext) = PlaceHardware(session, target);
            // A missing or null safeMode reads as false; a missing bootDetails is stored as null.
            controller.SetValue(SystemControllerSymbols.IsSystemBootSafeMode, (bool?)target["safeMode"] ?? false);
            controller.SetValue(SystemControllerSymbols.SystemBootDetails, (string)target["bootDetails"]);
            var context = new DiscoveryModificationContext();
            // Each resource is first written onto the content created for it, by services chosen
            // by that content's kind. Then the system-level services write onto the controller.
            // All writes land in one context, so PrintWrites shows both groups in the order they
            // were made.
            foreach (var (resource, content) in creationContext.Associations)
            {
                Console.WriteLine($"  resource {resource} is placed at {content}");
                foreach (var service in helper.GetServices<ResourceChangeService<INetworkHardwareConfigurationBackEnd>>(content.Kind))
                {
                    service.UpdateContentFromResource(backEnd, content, resource, context);
                }
            }
            foreach (var service in helper.GetServices<SystemApiResourceChangeService>(controller.Kind))
            {
                service.UpdateContentFromResource(backEnd, controller, backEnd.SystemResource, context);
            }
            PrintWrites(context);
            // Detectors run over the controller and every content under it, including the ethernet
            // and network controller children that PlaceHardware added.
            PrintWarnings(session, helper, controller);
            return Task.CompletedTask;
        }

        [Command("hardware-set", "<system> alias|address <value> - edits the controller's alias or its adapter's address in the model, hands the change to the plug-in and deploys it")]
        private static Task HardwareSet(Session session, string[] args)
        {
            var target = DialogCommands.Target(session, args[0]);
            var (_, backEnd, creationContext) = PlaceHardware(session, target);
            // Any word other than "alias" is treated as an address edit.
            var isAlias = args[1] == "alias";
            var symbol = isAlias ? DiscoverySymbols.HardwareAlias : DiscoverySymbols.IpAddress;
            // An alias edit targets the network controller content and an address edit the network
            // interface content; First throws InvalidOperationException when no association
            // matches.
            var (resource, content) = creationContext.Associations.First(a => isAlias ? a.Value.Kind is NetworkControllerKind : a.Value.Kind is NetworkInterfaceKind);
            // The descriptor carries the old value read from the back end's bag for the resource
            // (null when absent) and the new value args[2], which is one word because the loop
            // splits on spaces. Alias edits use the editor-setting mode; address edits use the
            // diff-properties mode.
            var change = ResourceChangeDescriptor.CreateBuilder().WithContent(content)
                .WithMode(isAlias ? ResourceChangeMode.EditorSetting : ResourceChangeMode.DiffProperties)
                .WithSymbolValueChange(symbol, (string)backEnd.GetBagForResource(resource).GetPropertyOrDefault(isAlias ? AttributeTag.DriverUserAlias0 : NetworkAttribute.TcpIPv4Address0, null), args[2]).Build();
            ((SystemModelContent)content).SetValue(symbol, args[2]);
            // The model content already holds the new value when these services apply the change,
            // so content and descriptor agree.
            foreach (var service in Build<IProcessServiceBuilder>(session).GetServices<ResourceChangeService<INetworkHardwareConfigurationBackEnd>>(content.Kind))
            {
                Console.WriteLine($"  {service.GetType().Name} applied the change to {resource}: {service.ApplyChangeToResource(backEnd, change, resource, null)}");
            }
            // Deploying happens once, after every service has applied the change. The next line
            // reads host name and addresses from the target JSON, showing what the deployment left
            // there.
            backEnd.DeployChanges();
            Console.WriteLine($"  deployed: {target["hostName"]} at {string.Join(", ", target["ipAddresses"])}");
            return Task.CompletedTask;
        }

        [Command("realtime-software", "- the packages RegisterRealTimeRequiredSoftwareService declares for a real-time target")]
        private static Task RealTimeSoftware(Session session, string[] args)
        {
            // This is a fresh helper, not built from the container, so only what this one
            // registration call adds is listed.
            var helper = new ProcessServiceBuilderHelper();
            RemoteTargetSoftwareUtilities.RegisterRealTimeRequiredSoftwareService<HardwareKind>(helper);
            PrintRegistrations(helper);
            // Packages are gathered from every required-software service registered for a new
            // HardwareKind and flattened into one list.
            foreach (var package in helper.GetServices<RequiredSoftwareService>(new HardwareKind()).SelectMany(s => s.Packages))
            {
                Console.WriteLine("  " + package);
            }
            return Task.CompletedTask;
        }

        [Command("toggles", "- the feature toggles and the parts they keep out of the composition")]
        private static Task Toggles(Session session, string[] args)
        {
            // Each toggle prints with its enabled state, which Program sets at start-up from the
            // --toggle arguments.
            Console.WriteLine($"  {RemoteManagementFeatureToggles.UseSystemConfiguration}: {RemoteManagementFeatureToggles.IsUseSystemConfigurationEnabled}");
            Console.WriteLine($"  {SystemDiagramFeatureToggles.TechnicalSupportFileView}: {SystemDiagramFeatureToggles.IsTechnicalSupportFileViewEnabled}");
            // Program.Compose drops parts whose ExcludedIfFeatureToggle metadata names an enabled
            // toggle, so with the matching toggle enabled these lines can print false.
            Console.WriteLine($"  systems-management remote systems manager composed: {session.Container.GetExports<IRemoteSystemsManager>().Any()}");
            Console.WriteLine($"  hardware discovery without the service composed: {session.Container.GetExports<INetworkHardwareDiscovery>().Any()}");
            return Task.CompletedTask;
        }

        /// <summary>Builds the exported builders of the type into a recording helper, as the host does.</summary>
        internal static ProcessServiceBuilderHelper Build<TBuilder>(Session session)
        {
            // The helper records every registration; when no exported builder is of type TBuilder,
            // it stays empty.
            var helper = new ProcessServiceBuilderHelper();
            // OfType keeps builders assignable to TBuilder: a concrete builder type selects that
            // builder and its subclasses, while IProcessServiceBuilder selects all of them. Each
            // one builds into the same helper.
            foreach (var builder in session.Container.GetExportedValues<IProcessServiceBuilder>().OfType<TBuilder>().Cast<IProcessServiceBuilder>())
            {
                builder.Build(helper);
            }
            return helper;
        }

        /// <summary>Places the system's resources under its controller, an ethernet connector and a network controller, as the host's discovery does.</summary>
        private static (SystemModelContent Controller, StandInSystemApiBackEnd BackEnd, DiscoveryCreationContext CreationContext) PlaceHardware(Session session, JObject target)
        {
            // The controller is named and keyed by the target's id entry.
            var controller = Controller((string)target["id"], session.Host);
            // Both children are added before the back end is made and before the creation service
            // runs over the resources.
            controller.Add(new SystemModelContent("ethernet", new EthernetConnectorKind()));
            controller.Add(new SystemModelContent("network controller", new NetworkControllerKind()));
            var backEnd = new StandInSystemApiBackEnd(target, controller);
            // The factory maps only the network interface catalog name to a kind and returns null
            // for every other name.
            var creationContext = new DiscoveryCreationContext(name => name == NetworkInterfaceCatalogItem.Name ? new NetworkInterfaceKind() : null);
            var creation = session.Get<IDiscoveryCreationService<INetworkHardwareConfigurationBackEnd>>();
            // Each back-end resource is offered to the creation service once. The contents it
            // creates and their source resources are recorded in the creation context's
            // associations, which the callers read.
            foreach (var resource in backEnd.Resources)
            {
                creation.CreateContentForResource(backEnd, resource, creationContext);
            }
            return (controller, backEnd, creationContext);
        }

        /// <summary>Makes a system's controller as the host's model holds it: the root of its catalog item, in a document.</summary>
        private static SystemModelContent Controller(string persistentSystemId, ICompositionHost host)
        {
            // The ContentCurator over the host and IsCatalogItemRoot place it as a catalog item
            // root in a document; the two values set next mark it as the system's controller.
            var controller = new SystemModelContent(persistentSystemId, new HardwareKind(), new ContentCurator(host)) { IsCatalogItemRoot = true };
            controller.SetValue(DiscoverySymbols.PersistentSystemId, persistentSystemId);
            controller.SetValue(DiscoverySymbols.IsSystemController, true);
            return controller;
        }

        internal static void PrintRegistrations(ProcessServiceBuilderHelper helper)
        {
            foreach (var registration in helper.Registrations)
            {
                // One line per registration: the service's concrete type, the contract it is
                // registered as, and the kind type it applies to.
                Console.WriteLine($"  registered {registration.Service.GetType().Name} as {registration.ServiceType.Name} for {registration.KindType.Name}");
            }
        }

        internal static void PrintWrites(DiscoveryModificationContext context)
        {
            foreach (var write in context.Writes)
            {
                // A package dictionary prints its values and a string sequence its items, both in
                // brackets; for example, a string array of a and b prints [a, b]. A plain string
                // is not a sequence of strings, so it falls to the last arm and prints as is.
                var value = write.Value switch
                {
                    IReadOnlyDictionary<string, Package> packages => "[" + string.Join(", ", packages.Values) + "]",
                    IEnumerable<string> names => "[" + string.Join(", ", names) + "]",
                    _ => write.Value,
                };
                Console.WriteLine($"  wrote {write.Symbol} = {value} on {write.Content}");
            }
        }

        /// <summary>Runs the registered error detectors over the content and its descendants, as the host does, and prints their warnings.</summary>
        internal static RecordingErrorReporter PrintWarnings(Session session, ProcessServiceBuilderHelper helper, IProcess root)
        {
            var reporter = new RecordingErrorReporter();
            // Walks the root and every descendant, running each detector registered for that
            // process's kind into one reporter.
            foreach (var process in root.SelfAndDescendantProcesses)
            {
                foreach (var detector in helper.GetServices<ErrorDetector>(process.Kind))
                {
                    detector.Check(process, reporter);
                }
            }
            foreach (var warning in reporter.Warnings)
            {
                // The text comes from the string resource export whose ResourceDictionary metadata
                // equals the warning's dictionary name; First throws when no export matches.
                var strings = session.Container.GetExports<IStringResourceProvider, IDictionary<string, object>>()
                    .First(e => (string)e.Metadata["ResourceDictionary"] == warning.Message.ResourceDictionaryName).Value;
                // The looked-up text is a format string, filled with the warning's arguments using
                // the invariant culture.
                var text = string.Format(CultureInfo.InvariantCulture, strings.Descriptions.GetString(warning.Message.MessageKey, CultureInfo.InvariantCulture), warning.Arguments);
                Console.WriteLine($"  warning on {warning.Process}: {warning.Message}: {text}");
            }
            if (reporter.Warnings.Count == 0)
            {
                Console.WriteLine("  no warnings");
            }
            // The reporter is returned so callers can inspect the warnings too.
            return reporter;
        }

        private static void PrintCachedSystems(Session session)
        {
            // A missing or non-array cachedSystems entry counts as an empty list and prints
            // "none".
            var cached = session.Network.ThisComputer["cachedSystems"] as JArray ?? new JArray();
            Console.WriteLine("  cached systems: " + (cached.Count == 0 ? "none" : string.Join(", ", cached.Select(s => $"{s["hostName"]} ({s["ipAddress"]})"))));
        }
    }
}
