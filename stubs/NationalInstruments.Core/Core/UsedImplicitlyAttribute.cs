// Stand-in for the host's code-analysis hint: marks a type used only by reflection or MEF.
using System;

namespace NationalInstruments.Core
{
    /// <summary>Which parts of a type are used implicitly.</summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = 1,
        Itself = Default,
        Members = 2,
        WithMembers = Itself | Members,
    }

    /// <summary>Marks a symbol that is used implicitly.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class UsedImplicitlyAttribute : Attribute
    {
        public UsedImplicitlyAttribute()
        {
        }

        public UsedImplicitlyAttribute(ImplicitUseTargetFlags targetFlags)
        {
            TargetFlags = targetFlags;
        }

        /// <summary>Gets which parts are used implicitly.</summary>
        public ImplicitUseTargetFlags TargetFlags { get; }
    }
}
