// Stand-in for the host's ExportEnvoyServiceFactory export.
using System;
using System.ComponentModel.Composition;

namespace NationalInstruments.SourceModel.Envoys
{
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportEnvoyServiceFactoryAttribute : ExportAttribute
    {
        public ExportEnvoyServiceFactoryAttribute(Type serviceType)
            : base(typeof(EnvoyServiceFactory))
        {
            ServiceType = serviceType;
        }

        /// <summary>Gets the type of service the factory creates.</summary>
        public Type ServiceType { get; }
    }
}
