// Stand-in for the host's ExportRemoteSystemFilter export: a filter for the named systems.
using System;
using System.ComponentModel.Composition;

namespace NationalInstruments.SystemManagement
{
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportRemoteSystemFilterAttribute : ExportAttribute
    {
        public ExportRemoteSystemFilterAttribute(string productName, string[] operatingSystemArchitectures, bool isInclusive)
            : base(typeof(IRemoteSystemFilter))
        {
            ProductName = productName;
            OperatingSystemArchitectures = operatingSystemArchitectures;
            IsInclusive = isInclusive;
        }

        /// <summary>Gets the product the filter applies to; empty for every product.</summary>
        public string ProductName { get; }

        /// <summary>Gets the operating system architectures the filter applies to.</summary>
        public string[] OperatingSystemArchitectures { get; }

        /// <summary>Gets whether the filter includes (true) or excludes (false) the systems it does not support.</summary>
        public bool IsInclusive { get; }
    }
}
