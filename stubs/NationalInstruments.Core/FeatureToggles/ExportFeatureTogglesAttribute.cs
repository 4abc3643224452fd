// Stand-in for the host's ExportFeatureToggles export: a provider of feature toggles.
using System;
using System.ComponentModel.Composition;

namespace NationalInstruments.FeatureToggles
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportFeatureTogglesAttribute : ExportAttribute
    {
        public ExportFeatureTogglesAttribute()
            : base("FeatureToggles", typeof(object))
        {
        }
    }
}
