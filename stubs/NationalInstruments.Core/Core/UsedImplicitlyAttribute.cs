// Stand-in for the host's code-analysis hint: marks a type used only by reflection or MEF.
using System;

namespace NationalInstruments.Core
{
    /// <summary>Which parts of a type are used implicitly.</summary>
    public enum ImplicitUseTargetFlags
    {
        WithMembers,
    }

    /// <summary>Marks a symbol that is used implicitly.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class UsedImplicitlyAttribute : Attribute
    {
        public UsedImplicitlyAttribute(ImplicitUseTargetFlags targetFlags)
        {
        }
    }
}
