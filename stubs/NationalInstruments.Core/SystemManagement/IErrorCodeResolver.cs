// Stand-in for the host's IErrorCodeResolver: turns an error code into text.
namespace NationalInstruments.SystemManagement
{
    public interface IErrorCodeResolver
    {
        string ResolveErrorCodeToString(int errorCode);
    }
}
