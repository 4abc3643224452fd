// Stand-in for the host's IFunctionRequest: a named function to run on a minion.
namespace NationalInstruments.SystemsManagement
{
    public interface IFunctionRequest
    {
        string Name { get; }

        IFunctionArgs Arguments { get; }
    }
}
