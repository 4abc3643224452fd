// Stand-in for the host's ProcessServiceBuilder export: a builder of services for the named namespaces.
using System;
using System.ComponentModel.Composition;

namespace NationalInstruments.SourceModel
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ProcessServiceBuilderAttribute : ExportAttribute
    {
        public ProcessServiceBuilderAttribute(params string[] namespaceNames)
            : base(typeof(IProcessServiceBuilder))
        {
        }
    }
}
