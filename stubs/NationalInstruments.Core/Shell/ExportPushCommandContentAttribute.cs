// Stand-in for the host's ExportPushCommandContent export: a provider of commands for the host's panes.
using System;
using System.ComponentModel.Composition;

namespace NationalInstruments.Shell
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ExportPushCommandContentAttribute : ExportAttribute
    {
        public ExportPushCommandContentAttribute()
            : base(typeof(PushCommandContent))
        {
        }
    }
}
