// Stand-in for the host's ExposeFeatureToggle attribute: declares a toggle on a toggles provider.
using System;

namespace NationalInstruments.FeatureToggles
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ExposeFeatureToggleAttribute : Attribute
    {
        public ExposeFeatureToggleAttribute(string category, string description, string name, CodeReadiness readiness)
        {
        }
    }
}
