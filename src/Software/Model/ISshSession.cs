namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    internal interface ISshSession
    {
    }
}
