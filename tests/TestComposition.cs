using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using NationalInstruments.Composition;
using NationalInstruments.Remote.SystemManagement.Software.Model;

namespace NationalInstruments.Remote.SystemManagement.Tests
{
    /// <summary>
    /// Composes the plug-in and the stand-ins as the example host does: every type that loads here,
    /// which leaves out the WPF types (and those whose attributes are WPF's, from System.Xaml).
    /// </summary>
    internal static class TestComposition
    {
        public static CompositionContainer Compose()
        {
            var types = new[] { typeof(SoftwareManagementModel).Assembly, typeof(CompositionHost).Assembly }
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                .Where(t => (!t.IsAbstract || !t.IsSealed) && HasLoadableAttributes(t));
            var container = new CompositionContainer(new TypeCatalog(types), CompositionOptions.DisableSilentRejection);
            container.ComposeExportedValue<ICompositionHost>(new CompositionHost(container));
            return container;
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
