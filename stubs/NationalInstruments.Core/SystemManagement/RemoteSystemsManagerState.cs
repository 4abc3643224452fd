// Stand-in for the host's RemoteSystemsManagerState.
namespace NationalInstruments.SystemManagement
{
    public enum RemoteSystemsManagerState
    {
        NotInitialized,
        Initializing,
        Initialized,
        Failed,
    }
}
