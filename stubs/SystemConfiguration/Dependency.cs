// Stand-in for the host's Dependency: a component that depends on one that would be removed.
namespace NationalInstruments.SystemConfiguration
{
    public class Dependency
    {
        public Dependency(SoftwareComponent depender, string dependeeId)
        {
            Depender = depender;
            DependeeId = dependeeId;
        }

        /// <summary>Gets the component whose dependency breaks.</summary>
        public SoftwareComponent Depender { get; }

        /// <summary>Gets the id of the component it depends on.</summary>
        public string DependeeId { get; }

        public string FormatUserVisibleDescription() => $"{Depender.Title} depends on {DependeeId}";
    }
}
