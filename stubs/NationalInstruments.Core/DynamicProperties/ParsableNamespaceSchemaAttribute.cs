// Stand-in for the host's ParsableNamespaceSchema export: a schema for one XML namespace and version.
using System;
using System.ComponentModel.Composition;

namespace NationalInstruments.DynamicProperties
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ParsableNamespaceSchemaAttribute : ExportAttribute
    {
        public ParsableNamespaceSchemaAttribute(string namespaceName, string version)
            : base(typeof(NamespaceSchema))
        {
        }
    }
}
