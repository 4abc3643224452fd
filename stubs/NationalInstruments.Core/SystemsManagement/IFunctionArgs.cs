// Stand-in for the host's IFunctionArgs: a function's arguments as a JSON array.
namespace NationalInstruments.SystemsManagement
{
    public interface IFunctionArgs
    {
        string SerializedArgs { get; }
    }
}
