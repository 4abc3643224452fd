using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using NationalInstruments.Composition;
using NationalInstruments.Remote.SystemManagement.Software.Model;
using NationalInstruments.SourceModel;

namespace NationalInstruments.Remote.SystemManagement.Tests
{
    /// <summary>
    /// Composes the plug-in and the stand-ins as the example host does: every type that loads here,
    /// which leaves out the WPF types (and those whose attributes are WPF's, from System.Xaml), less
    /// the parts excluded by one of the enabled feature toggles.
    /// </summary>
    internal static class TestComposition
    {
        public static CompositionContainer Compose(params string[] enabledToggles)
        {
            var types = new[] { typeof(SoftwareManagementModel).Assembly, typeof(CompositionHost).Assembly }
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                .Where(t => (!t.IsAbstract || !t.IsSealed) && HasLoadableAttributes(t));
            var catalog = new FilteredCatalog(new TypeCatalog(types), part =>
                !part.Metadata.TryGetValue("ExcludedIfFeatureToggle", out var toggle) || !enabledToggles.Contains(toggle as string));
            var container = new CompositionContainer(catalog, CompositionOptions.DisableSilentRejection);
            container.ComposeExportedValue<ICompositionHost>(new CompositionHost(container));
            return container;
        }

        /// <summary>
        /// Builds the services of every exported builder, as the host does.
        /// </summary>
        public static ProcessServiceBuilderHelper BuildServices(this CompositionContainer container)
        {
            var helper = new ProcessServiceBuilderHelper();
            foreach (var builder in container.GetExportedValues<IProcessServiceBuilder>())
            {
                builder.Build(helper);
            }
            return helper;
        }

        private static bool HasLoadableAttributes(Type type)
        {
            try
            {
                return type.GetCustomAttributes(false) != null;
            }
            catch (FileNotFoundException)
            {
                return false;
            }
        }
    }
}
