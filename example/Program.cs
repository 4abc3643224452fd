// The host's part, no more: composes the plug-in and the host stand-ins with MEF, then reads typed
// commands from standard input, one per line, and prints what the plug-in returns.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using NationalInstruments.Composition;
using NationalInstruments.StandIn;
using NationalInstruments.SystemManagement;

namespace Example
{
    /// <summary>Marks a static method <c>Task M(Session session, string[] args)</c> as a typed command.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class CommandAttribute : Attribute
    {
        public CommandAttribute(string name, string usage)
        {
            Name = name;
            Usage = usage;
        }

        public string Name { get; }

        public string Usage { get; }
    }

    /// <summary>What a command works with: the container, the host over it and the network state.</summary>
    internal sealed class Session
    {
        public Session(CompositionContainer container, StandInNetwork network)
        {
            Container = container;
            Host = new CompositionHost(container);
            Network = network;
        }

        public CompositionContainer Container { get; }

        public ICompositionHost Host { get; }

        public StandInNetwork Network { get; }

        /// <summary>Gets the exported value of the contract from the container.</summary>
        public T Get<T>() => Container.GetExportedValue<T>();
    }

    internal static class Program
    {
        private const string ExcludedIfFeatureToggle = "ExcludedIfFeatureToggle";

        public static async Task<int> Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Example <network.json> [--toggle <feature toggle name>]...");
                return 2;
            }
            var network = StandInNetwork.Load(args[0]);
            var toggles = new HashSet<string>();
            for (int i = 1; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--toggle")
                {
                    toggles.Add(args[i + 1]);
                }
            }
            NationalInstruments.FeatureToggles.FeatureToggleSettings.Enable(toggles);

            using var container = Compose(toggles);
            var session = new Session(container, network);
            container.ComposeExportedValue<ICompositionHost>(session.Host);
            // As the host does when it starts (the toggle for System Configuration leaves the manager out).
            await (container.GetExportedValueOrDefault<IRemoteSystemsManager>()?.InitializeIfNeededAsync() ?? Task.CompletedTask);

            var commands = typeof(Program).Assembly.GetTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Select(m => (Method: m, Command: m.GetCustomAttribute<CommandAttribute>()))
                .Where(x => x.Command != null)
                .ToDictionary(x => x.Command.Name, StringComparer.OrdinalIgnoreCase);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith('#'))
                {
                    continue;
                }
                Console.WriteLine("> " + line.Trim());
                if (words[0] == "help")
                {
                    foreach (var command in commands.Values.OrderBy(c => c.Command.Name))
                    {
                        Console.WriteLine($"  {command.Command.Name} {command.Command.Usage}");
                    }
                    continue;
                }
                if (words[0] == "quit")
                {
                    break;
                }
                if (!commands.TryGetValue(words[0], out var found))
                {
                    Console.WriteLine($"unknown command '{words[0]}'; try help");
                    continue;
                }
                try
                {
                    await (Task)found.Method.Invoke(null, new object[] { session, words.Skip(1).ToArray() });
                }
                catch (Exception e)
                {
                    var error = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                    Console.WriteLine($"error: {error.GetType().Name}: {error.Message}");
                }
            }
            await FeedCommands.StopAsync();
            return 0;
        }

        /// <summary>
        /// Builds the container over every type of the plug-in and the stand-ins that loads here
        /// (types that need WPF do not), leaving out parts excluded by an enabled feature toggle.
        /// </summary>
        internal static CompositionContainer Compose(ISet<string> enabledToggles)
        {
            var assemblies = new[]
            {
                typeof(NationalInstruments.Remote.SystemManagement.RemoteSystemControllerSymbols).Assembly,
                typeof(CompositionHost).Assembly,
            };
            var types = assemblies.SelectMany(LoadableTypes).Where(t => (!t.IsAbstract || !t.IsSealed) && HasLoadableAttributes(t)).ToList();
            var catalog = new FilteredCatalog(new TypeCatalog(types), part =>
                !part.Metadata.TryGetValue(ExcludedIfFeatureToggle, out var toggle) || !enabledToggles.Contains(toggle as string));
            return new CompositionContainer(catalog, CompositionOptions.DisableSilentRejection | CompositionOptions.IsThreadSafe);
        }

        /// <summary>Leaves out types whose attributes come from WPF (System.Xaml), which does not load here.</summary>
        private static bool HasLoadableAttributes(Type type)
        {
            try
            {
                return type.GetCustomAttributes(false) != null;
            }
            catch (System.IO.FileNotFoundException)
            {
                return false;
            }
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
