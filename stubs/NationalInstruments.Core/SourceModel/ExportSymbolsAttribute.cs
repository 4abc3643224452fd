// Stand-in for the host's ExportSymbols export: a symbols class for the named namespace.
using System;
using System.ComponentModel.Composition;

namespace NationalInstruments.SourceModel
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportSymbolsAttribute : ExportAttribute
    {
        public ExportSymbolsAttribute(string namespaceName)
            : base(typeof(SymbolsExport))
        {
        }
    }
}
