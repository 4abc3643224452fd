// Stand-in for the host's SpinningImageState: only the members this plug-in calls.
namespace NationalInstruments.Controls
{
    public enum SpinningImageState
    {
    }
}
