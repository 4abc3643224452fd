// Stand-in for the host's CommandSourceType: where a logged user action came from.
namespace NationalInstruments.Core
{
    public enum CommandSourceType
    {
        Exposed,
    }
}
