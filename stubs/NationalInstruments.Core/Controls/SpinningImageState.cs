// Stand-in for the host's SpinningImageState: whether a progress spinner turns.
namespace NationalInstruments.Controls
{
    public enum SpinningImageState
    {
        Off,
        On,
    }
}
