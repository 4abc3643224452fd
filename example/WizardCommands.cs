// Commands of the software wizards (Manage Software, Format Disk, Firmware Update) run without their
// windows: each opens the session as the wizard's factory does, builds the software model with
// SoftwareManagementModel.ForSystem and makes the calls the wizard pages make, printing the results.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.PackageManagement;
using NationalInstruments.Remote.SystemManagement.Software;
using NationalInstruments.Remote.SystemManagement.Software.Model;
using NationalInstruments.Remote.SystemManagement.Software.ViewModel;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemManagement;

namespace Example
{
    /// <summary>
    /// Each command takes the system name as args[0] and opens its own model through OpenAsync; the
    /// using declaration disposes that model when the command ends, including on an early return.
    /// </summary>
    internal static class WizardCommands
    {
        [Command("manage-software", "<system> [+<package>[@<version>]]... [-<package>]... - previews and makes the changes (as the review and progress pages do)")]
        private static async Task ManageSoftware(Session session, string[] args)
        {
            // A software change needs no firmware model, so the null factory leads OpenAsync to
            // pass null to ForSystem.
            using var model = await OpenAsync(session, args[0], null);
            var available = (await model.Session.GetRepositorySoftwareComponentsAsync()).ToList();
            var toAdd = args.Skip(1).Where(a => a.StartsWith('+')).Select(a => FindComponent(available, a.Substring(1))).ToList();
            var toRemove = (await model.Session.GetInstalledSoftwareComponentsAsync()).Where(c => args.Contains("-" + c.Id)).ToList();
            // RecommendedAsync turns a SystemConfigurationException into a printed note, so
            // failing recommendations do not stop the command.
            Console.WriteLine($"recommended: {string.Join(", ", await RecommendedAsync(model))}");

            // The preview can list more components than toAdd and toRemove, because it resolves
            // their dependencies.
            var result = await model.QueryCanInstallWithDependenciesAsync(toAdd, toRemove, true);
            Console.WriteLine($"install: {string.Join(", ", result.ComponentsToInstall)}");
            Console.WriteLine($"uninstall: {string.Join(", ", result.ComponentsToUninstall)}");
            foreach (var dependency in result.BrokenDependencies)
            {
                Console.WriteLine($"broken: {dependency.FormatUserVisibleDescription()}");
            }
            // When the target refuses the changes, nothing is installed or removed; the broken
            // dependencies printed above give the reasons.
            if (!result.CanInstallUninstall)
            {
                Console.WriteLine("the target does not accept these changes");
                return;
            }

            // The ids passed on come from the preview's full uninstall list, not only from
            // toRemove, so dependents it adds are removed too; the additions stay as requested.
            var removeIds = result.ComponentsToUninstall.Select(c => c.Id).ToArray();
            await model.InstallUninstallComponentsAsync(toAdd, removeIds, true, PrintProgress());
            // The installed list is read again from the session after the operation, so it shows
            // the target's new state.
            Console.WriteLine($"installed now: {string.Join(", ", await model.Session.GetInstalledSoftwareComponentsAsync())}");
        }

        [Command("programming-environment", "<system> - lists the programming environments the target's feeds offer and the current one")]
        private static async Task ProgrammingEnvironmentCommand(Session session, string[] args)
        {
            using var model = await OpenAsync(session, args[0], null);
            // Describe prints "none" for a null environment, so a target with no current
            // environment still prints a line.
            Console.WriteLine($"environments: {string.Join(", ", model.SupportedProgrammingEnvironments.Select(Describe))}");
            Console.WriteLine($"current: {Describe(model.CurrentProgrammingEnvironment)}; runtime installed: {await model.IsRuntimeInstalledAsync()}");
        }

        [Command("format-disk", "<system> [<image>[@<version>]] - lists the images, or formats the target with one (as the format page does)")]
        private static async Task FormatDisk(Session session, string[] args)
        {
            using var model = await OpenAsync(session, args[0], null);
            // The repository software is loaded before the installed image and the cached image
            // list are read from the model.
            await model.InitializeRepositorySoftwareAsync();
            Console.WriteLine($"installed image: {model.InstalledSystemImage?.ToString() ?? "none"}");
            foreach (var image in model.CachedAvailableSystemImages)
            {
                Console.WriteLine($"image: {image} {image.Title} (allowed: {model.IsSystemImageAllowed(image)})");
            }
            // With only a system name, the command stops after listing the images, and nothing is
            // formatted.
            if (args.Length < 2)
            {
                return;
            }

            // The image spec follows FindComponent: "id" picks the newest cached image with that
            // id, "id@version" an exact one. An unknown spec throws before formatting starts.
            await model.FormatAsync(FindComponent(model.CachedAvailableSystemImages.ToList(), args[1]), PrintProgress());
            // The image and access details are read from the model after formatting, as they stand
            // then.
            Console.WriteLine($"formatted: image {model.InstalledSystemImage}; system now {model.AccessInformation.Identifier}, signed in as {model.AccessInformation.UserName} with password \"{model.AccessInformation.Password}\"");
        }

        [Command("update-firmware", "<system> <firmware file> - installs the firmware (as the firmware page does)")]
        private static async Task UpdateFirmware(Session session, string[] args)
        {
            // The factory gives the model a FirmwareUpdateModel over the same configuration
            // session that OpenAsync created.
            using var model = await OpenAsync(session, args[0], configurationSession => new FirmwareUpdateModel(configurationSession));
            await model.FirmwareModel.UpdateFirmwareAsync(args[1], PrintProgress());
            // The version shown is read from the network's entry for the system, not from the
            // model.
            Console.WriteLine($"firmware of {model.Hostname}: {session.Network.FindSystem(args[0])["firmwareVersion"]}");
        }

        /// <summary>
        /// Opens the system as the wizards do: the session through the log-in strategy, then the
        /// software model over it.
        /// </summary>
        private static async Task<SoftwareManagementModel> OpenAsync(Session session, string system, Func<ISystemConfigurationSession, IFirmwareUpdateModel> createFirmwareModel)
        {
            // An unknown system name throws ArgumentException before any session is opened.
            var target = session.Network.FindSystem(system) ?? throw new ArgumentException($"no system {system}");
            // The addresses, user name, password and id come from the network's entry for the
            // system, with each address cast to string.
            var accessInformation = new SimpleRemoteSystemAccessInformation(
                target["ipAddresses"].Select(a => (string)a), (string)target["userName"], (string)target["password"], new RegisteredSystemAccessIdentifier((string)target["id"]));
            var configurationSession = await session.Get<ISessionCreationInteractionStrategy>()
                .CreateWithProgressAsync(accessInformation, session.Get<ISystemConfigurationSessionFactory>());
            // A null createFirmwareModel gives ForSystem a null firmware model; otherwise the
            // factory is called once, with the new session.
            var model = SoftwareManagementModel.ForSystem(accessInformation, configurationSession, session.Get<IRegistry>(),
                session.Get<IApplicationIntegration>(), createFirmwareModel?.Invoke(configurationSession));
            // The model is initialized before it is returned, so callers use it directly.
            await model.InitializeAsync();
            return model;
        }

        private static async Task<IEnumerable<string>> RecommendedAsync(SoftwareManagementModel model)
        {
            try
            {
                return await model.GetInitialRecommendedPackagesAsync();
            }
            catch (SystemConfigurationException e)
            {
                // On failure a single pseudo-entry carrying the error message is returned, so the
                // caller still prints a list.
                return new[] { $"(none: {e.Message})" };
            }
        }

        /// <summary>
        /// Finds "id" (the newest version) or "id@version" among the components.
        /// </summary>
        private static SoftwareComponent FindComponent(IReadOnlyList<SoftwareComponent> components, string spec)
        {
            var parts = spec.Split('@');
            // Sorting by PackageVersion, newest first, makes "pkg" pick its highest version; with
            // a version given, only exact matches remain. No match throws.
            return components.Where(c => c.Id == parts[0] && (parts.Length == 1 || c.Version == parts[1]))
                .OrderByDescending(c => new PackageVersion(c.Version))
                .FirstOrDefault() ?? throw new ArgumentException($"no component {spec}");
        }

        private static string Describe(ProgrammingEnvironment environment) =>
            environment == null ? "none" : $"{environment.ProgrammingEnvironmentType} {environment.Version} ({environment.SoftwareFeed?.Name ?? "no feed"})";

        /// <summary>
        /// Prints the target's steps as they come, as the progress pages show them.
        /// </summary>
        private static IProgress<ISystemOperationUpdate> PrintProgress()
        {
            // Only the update kinds set here are printed; any other update passes through the
            // visitor without output.
            var visitor = new SystemOperationUpdateVisitor
            {
                WhenBeginningFormat = () => Console.WriteLine("  formatting"),
                WhenCompletingFormat = () => Console.WriteLine("  format complete"),
                WhenOperationProgressUpdated = percent => Console.WriteLine($"  {percent}%"),
                WhenBeginningRestart = intoRunMode => Console.WriteLine("  restarting"),
                WhenProcessingComponent = component => Console.WriteLine($"  {component}"),
                WhenDownloadingFile = file => Console.WriteLine($"  downloading {file}"),
                WhenBeginningRegistration = () => Console.WriteLine("  registering"),
            };
            // Each update is printed at once on the thread that reports it, without being posted
            // to a synchronization context.
            return new ImmediateProgress(update => update.Visit(visitor));
        }

        /// <summary>
        /// Forwards every Report call directly to the given action.
        /// </summary>
        private sealed class ImmediateProgress : IProgress<ISystemOperationUpdate>
        {
            private readonly Action<ISystemOperationUpdate> _report;

            public ImmediateProgress(Action<ISystemOperationUpdate> report)
            {
                _report = report;
            }

            public void Report(ISystemOperationUpdate value) => _report(value);
        }
    }
}
