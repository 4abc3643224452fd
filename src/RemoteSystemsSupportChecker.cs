namespace NationalInstruments.Remote.SystemManagement
{
    internal class RemoteSystemsSupportChecker
    {
    }
}
