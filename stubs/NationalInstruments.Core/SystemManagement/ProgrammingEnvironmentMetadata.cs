// Stand-in for the host's ProgrammingEnvironmentMetadata: what an image filter is asked about a
// programming environment.
namespace NationalInstruments.SystemManagement
{
    public class ProgrammingEnvironmentMetadata
    {
        public ProgrammingEnvironmentType Type { get; set; }

        public string Version { get; set; }
    }
}
