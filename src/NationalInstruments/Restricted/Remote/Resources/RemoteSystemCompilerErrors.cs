namespace NationalInstruments.Restricted.Remote.Resources
{
    internal class RemoteSystemCompilerErrors
    {
    }
}
