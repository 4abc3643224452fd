// Commands of the systems-management part: the remote systems list, ping/register/unregister, a
// registered target's resources, software, attributes and device operations, and what the service
// builder publishes into the system model.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Remote.SystemManagement;
using NationalInstruments.Remote.SystemManagement.Skyline;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemManagement;
using NationalInstruments.SystemModel;

namespace Example
{
    /// <summary>
    /// Console commands that drive the systems-management services. The remote systems manager
    /// lists, pings, registers and unregisters systems. A per-system discovery back end reads and
    /// changes a registered system's resources, software and attributes and runs device operations.
    /// Commands naming a system go through FindAsync, which initializes the manager and matches id
    /// or host name. They then go through BackEndAsync, which creates and initializes a back end on
    /// a system's first use, keeps it in the static _backEnds map and refreshes it on every call.
    /// Model reruns the service builder over a two-level model, using LocalAndHardwareCommands'
    /// helpers.
    /// </summary>
    internal static class SkylineCommands
    {
        /// <summary>
        /// The attributes command requests these tags in one refresh; PrintBag sorts the result by
        /// tag id, so this order does not decide the output.
        /// </summary>
        private static readonly AttributeTag[] _attributeTags =
        {
            AttributeTag.DriverUserAlias0, AttributeTag.SystemUserComment, SystemAttribute.TimeZoneOlson, SystemAttribute.CurrentTime, SystemAttribute.CurrentTimeOffset,
        };

        /// <summary>
        /// Keyed by PersistentSystemId with the default case-sensitive comparer. Entries last for
        /// the process's life, since nothing in this file removes one.
        /// </summary>
        private static readonly Dictionary<string, SystemApiDiscoveryBackEndBase> _backEnds = new Dictionary<string, SystemApiDiscoveryBackEndBase>();

        [Command("systems", "- lists the remote systems with their registration and connection state")]
        private static async Task Systems(Session session, string[] args)
        {
            var manager = session.Get<IRemoteSystemsManager>();
            // The initialization result is printed, and the manager's list is copied with ToList
            // before each system is printed.
            Console.WriteLine($"manager: {await manager.InitializeIfNeededAsync(true)}");
            foreach (var system in manager.RemoteSystems.ToList())
            {
                Print(system);
            }
        }

        [Command("ping", "<address> <user> <password> - asks the system for its information")]
        private static async Task Ping(Session session, string[] args)
        {
            // Arg turns a left-out password into an empty string; Print reports a null result as
            // not registered.
            Print(await (await ManagerAsync(session)).PingSystemAsync(args[0], args[1], Arg(args, 2)));
        }

        [Command("register", "<address> <user> <password> - registers the system with this computer")]
        private static async Task Register(Session session, string[] args)
        {
            Print(await (await ManagerAsync(session)).RegisterSystemAsync(args[0], args[1], Arg(args, 2)));
        }

        [Command("unregister", "<system> - unregisters the system")]
        private static async Task Unregister(Session session, string[] args)
        {
            // FindAsync throws ArgumentException for a name matching no listed system, so nothing
            // is unregistered then.
            var system = await FindAsync(session, args[0]);
            await (await ManagerAsync(session)).UnregisterSystemAsync(system);
            Console.WriteLine($"unregistered {system.PersistentSystemId}");
        }

        [Command("resources", "<system> - lists a registered system's resources and their attributes")]
        private static async Task Resources(Session session, string[] args)
        {
            // BackEndAsync has refreshed the back end before its resources are listed.
            foreach (var resource in (await BackEndAsync(session, args[0])).Resources)
            {
                Console.WriteLine($"  {resource.ResourceId}");
                PrintBag(resource.Bag);
            }
        }

        [Command("software", "<system> - lists the software installed on a registered system")]
        private static async Task Software(Session session, string[] args)
        {
            var backEnd = await BackEndAsync(session, args[0]);
            var software = backEnd.ResolveResourceToData<IRemoteSystemSoftware>(backEnd.SystemResource);
            foreach (var package in software.InstalledPackages.Values)
            {
                Console.WriteLine($"  {package.Name} \"{package.DisplayName}\" version {package.PackageVersion} ({package.DisplayVersion})");
            }
        }

        [Command("attributes", "<system> - reads host name, comment, time zone, date and time")]
        private static async Task Attributes(Session session, string[] args)
        {
            var backEnd = await BackEndAsync(session, args[0]);
            // Only the tags in _attributeTags are requested; a null bag means nothing was read.
            var bag = await backEnd.ExecutePopulateRefreshAsync(backEnd.SystemResource, _attributeTags);
            if (bag == null)
            {
                Console.WriteLine("  (nothing read)");
                return;
            }
            PrintBag(bag);
        }

        [Command("set", "<system> hostname|comment|timezone|datetime <value> - changes an attribute (datetime in UTC, e.g. 2030-01-02T03:04:05)")]
        private static async Task Set(Session session, string[] args)
        {
            var backEnd = await BackEndAsync(session, args[0]);
            // The value is every word after the attribute name rejoined with single spaces. For
            // example, "set sys comment lab bench 3" stores "lab bench 3", and runs of spaces
            // collapse because the loop splits them away.
            var value = string.Join(" ", args.Skip(2));
            var bag = new PropertyBag();
            // hostname writes the user alias tag. An unknown attribute throws before anything is
            // saved.
            switch (args[1])
            {
                case "hostname": bag[AttributeTag.DriverUserAlias0] = value; break;
                case "comment": bag[AttributeTag.SystemUserComment] = value; break;
                case "timezone": bag[SystemAttribute.TimeZoneOlson] = value; break;
                // Text without an offset is taken as UTC, and text with one is converted to UTC.
                // So 2030-01-02T03:04:05 stays 03:04:05 UTC, while 2030-01-02T03:04:05+01:00
                // becomes 02:04:05 UTC.
                case "datetime": bag[SystemAttribute.CurrentTime] = DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal); break;
                default: throw new ArgumentException("unknown attribute " + args[1]);
            }
            // Only the one property set above is saved to the system resource, and the save result
            // is printed.
            Console.WriteLine($"  {await backEnd.SaveAsync((SystemApiResource)backEnd.SystemResource, bag)}");
        }

        [Command("create", "<system> [driver] [name] - creates a resource")]
        private static async Task Create(Session session, string[] args)
        {
            var bag = new PropertyBag();
            // Driver and name are positional, so a name needs a driver before it; with only the
            // system given, the bag stays empty.
            if (args.Length > 1)
            {
                bag[AttributeTag.DriverProgName0] = args[1];
            }
            if (args.Length > 2)
            {
                bag[AttributeTag.DriverUserAlias0] = args[2];
            }
            var result = await (await BackEndAsync(session, args[0])).CreateAsync(bag);
            // CreatedResource can be null, which prints as "nothing".
            Console.WriteLine($"  {result}; created {result.CreatedResource?.ResourceId ?? "nothing"}");
        }

        [Command("delete", "<system> <resource> [Normal|Force] - deletes a resource")]
        private static Task Delete(Session session, string[] args)
        {
            // With no third argument the mode defaults to Normal.
            return OnResourceAsync(session, args, (backEnd, resource) => backEnd.RemoveAsync(resource, Mode(args, DeleteMode.Normal)));
        }

        [Command("reset", "<system> <resource> [Soft|Hard] - resets a device")]
        private static Task Reset(Session session, string[] args)
        {
            // With no third argument the reset mode defaults to Soft.
            return OnResourceAsync(session, args, (backEnd, resource) => backEnd.ExecuteDeviceResetAsync(resource, Mode(args, ResetMode.Soft)));
        }

        [Command("selftest", "<system> <resource> [Normal|Full] - self-tests a device")]
        private static Task SelfTest(Session session, string[] args)
        {
            // With no third argument the self-test mode defaults to Normal.
            return OnResourceAsync(session, args, (backEnd, resource) => backEnd.ExecuteSelfTestAsync(resource, Mode(args, SelfTestMode.Normal)));
        }

        [Command("selfcalibrate", "<system> <resource> - self-calibrates a device")]
        private static Task SelfCalibrate(Session session, string[] args)
        {
            return OnResourceAsync(session, args, (backEnd, resource) => backEnd.ExecuteSelfCalibrationAsync(resource));
        }

        [Command("restart", "<system> - restarts a system and waits until it is back")]
        private static async Task Restart(Session session, string[] args)
        {
            var backEnd = await BackEndAsync(session, args[0]);
            // Elapsed time is measured around the awaited restart; for example, 42.37 s prints as
            // 42.4 s.
            var started = DateTime.UtcNow;
            var result = await backEnd.ExecuteRestartAsync(backEnd.SystemResource);
            Console.WriteLine($"  {result} after {(DateTime.UtcNow - started).TotalSeconds:0.0} s");
        }

        [Command("model", "<system> - shows what the systems-management service builder registers and what its services write for the system")]
        private static async Task Model(Session session, string[] args)
        {
            var backEnd = await BackEndAsync(session, args[0]);
            var helper = LocalAndHardwareCommands.Build<SkylineServiceBuilder>(session);
            LocalAndHardwareCommands.PrintRegistrations(helper);

            // The root takes the given name and the back end's id, and the controller child
            // carries the controller flag. Services are chosen by the controller's kind and write
            // onto it.
            var target = new SystemModelContent(args[0], new HardwareKind()) { IsCatalogItemRoot = true };
            target.SetValue(DiscoverySymbols.PersistentSystemId, backEnd.PersistentSystemId);
            var controller = target.Add(new SystemModelContent("controller", new HardwareKind()));
            controller.SetValue(DiscoverySymbols.IsSystemController, true);

            var context = new DiscoveryModificationContext();
            foreach (var service in helper.GetServices<SystemApiResourceChangeService>(controller.Kind))
            {
                service.UpdateContentFromResource(backEnd, controller, backEnd.SystemResource, context);
            }
            LocalAndHardwareCommands.PrintWrites(context);
            // Warnings are checked from the target root, so detectors run on both the target and
            // its controller.
            LocalAndHardwareCommands.PrintWarnings(session, helper, target);
        }

        private static async Task<IRemoteSystemsManager> ManagerAsync(Session session)
        {
            var manager = session.Get<IRemoteSystemsManager>();
            // Initialization is requested on every call; all manager use in this file comes
            // through here.
            await manager.InitializeIfNeededAsync(true);
            return manager;
        }

        private static async Task<IRemoteSystem> FindAsync(Session session, string name)
        {
            // Returns the first system whose id or host name equals the name, ignoring case; if
            // none matches, it throws ArgumentException.
            return (await ManagerAsync(session)).RemoteSystems.FirstOrDefault(s =>
                string.Equals(s.PersistentSystemId, name, StringComparison.OrdinalIgnoreCase) || string.Equals(s.HostName, name, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException("no listed system " + name);
        }

        /// <summary>Gets the system's back end, as the host makes one for each registered system it shows.</summary>
        internal static async Task<SystemApiDiscoveryBackEndBase> BackEndAsync(Session session, string name)
        {
            var system = await FindAsync(session, name);
            // A back end is made and initialized only on a system's first use. The cast throws
            // InvalidCastException if the exported back end is of another type.
            if (!_backEnds.TryGetValue(system.PersistentSystemId, out var backEnd))
            {
                backEnd = (SystemApiDiscoveryBackEndBase)session.Container.GetExportedValue<IRemoteDiscoveryBackEnd>();
                await backEnd.InitializeAsync(system);
                _backEnds[system.PersistentSystemId] = backEnd;
            }
            // Cached or new, the back end is refreshed on every call, so each command reads
            // current resources.
            await backEnd.RefreshAsync();
            return backEnd;
        }

        private static async Task OnResourceAsync(Session session, string[] args, Func<SystemApiDiscoveryBackEndBase, SystemApiResource, Task<DeploymentResult>> operation)
        {
            var backEnd = await BackEndAsync(session, args[0]);
            // Resource ids must match exactly. An unknown id still runs the operation, on a new
            // resource with that id and an empty bag.
            var resource = backEnd.Resources.FirstOrDefault(r => r.ResourceId == args[1]) ?? new SystemApiResource(args[1], new PropertyBag());
            Console.WriteLine($"  {await operation(backEnd, resource)}");
        }

        private static T Mode<T>(string[] args, T defaultMode)
            where T : struct
        {
            // The third argument is parsed ignoring case, so "hard" and "Hard" both give Hard; an
            // unknown name throws ArgumentException.
            return args.Length > 2 ? Enum.Parse<T>(args[2], true) : defaultMode;
        }

        private static string Arg(string[] args, int index) => args.Length > index ? args[index] : string.Empty;

        private static void Print(IRemoteSystem system)
        {
            if (system == null)
            {
                Console.WriteLine("  (not registered)");
                return;
            }
            // Null IP addresses print as an empty list.
            var addresses = string.Join(",", system.IPAddresses ?? Enumerable.Empty<System.Net.IPAddress>());
            Console.WriteLine($"  {system.PersistentSystemId}: {system.HostName} [{addresses}] {system.ProductName} {system.OperatingSystemArchitecture}, "
                + $"{system.RegistrationState}, {system.ConnectionState}, master '{system.RegisteredMaster}', comment '{system.UserComment}'");
        }

        private static void PrintBag(IEnumerable<KeyValuePair<AttributeTag, object>> bag)
        {
            foreach (var property in bag.OrderBy(p => p.Key.Id))
            {
                // DateTimes print in a fixed invariant format followed by the literal label UTC;
                // other values print as their own text.
                var value = property.Value is DateTime time ? time.ToString("yyyy-MM-dd HH:mm:ss 'UTC'", CultureInfo.InvariantCulture) : property.Value;
                Console.WriteLine($"    {property.Key} = {value}");
            }
        }
    }
}
