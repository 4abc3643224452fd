namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    internal interface ISessionCreationInteractionStrategy
    {
    }
}
