// Stand-in for the host's linker hint: marks a type whose members are reached by reflection.
namespace Foundation
{
    [System.AttributeUsage(System.AttributeTargets.All)]
    public sealed class PreserveAttribute : System.Attribute
    {
        /// <summary>Gets or sets whether all members are kept.</summary>
        public bool AllMembers { get; set; }
    }
}
