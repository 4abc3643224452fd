// Stand-in for the host's CodeReadiness: how far a feature behind a toggle has come.
namespace NationalInstruments.FeatureToggles
{
    public enum CodeReadiness
    {
        Incomplete,
        Release,
    }
}
