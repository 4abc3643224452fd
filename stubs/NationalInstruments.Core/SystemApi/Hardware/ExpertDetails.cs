// Stand-in for the host's ExpertDetails: a hardware driver ("expert") of this computer.
namespace NationalInstruments.SystemApi.Hardware
{
    public class ExpertDetails
    {
        public ExpertDetails(string displayName, string productVersion)
        {
            DisplayName = displayName;
            ProductVersion = productVersion;
        }

        public string DisplayName { get; }

        public string ProductVersion { get; }
    }
}
