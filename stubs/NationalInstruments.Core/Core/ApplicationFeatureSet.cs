// Stand-in for the host application's feature set: the running application's name and version, taken
// from its entry assembly.
using System;
using System.ComponentModel.Composition;
using System.Reflection;

namespace NationalInstruments.Core
{
    [Export(typeof(IApplicationFeatureSet))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class ApplicationFeatureSet : IApplicationFeatureSet
    {
        private readonly AssemblyName _application = (Assembly.GetEntryAssembly() ?? typeof(ApplicationFeatureSet).Assembly).GetName();

        public string ApplicationDisplayName => _application.Name;

        public Version ApplicationVersion => _application.Version;
    }
}
