// Stand-in for the host's ProgrammingEnvironmentType: the generations of programming environment a
// target's software can be built for.
namespace NationalInstruments.SystemManagement
{
    public enum ProgrammingEnvironmentType
    {
        CurrentGeneration,
        NextGeneration,
        Other,
    }
}
