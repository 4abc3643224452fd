namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    internal class RemoteSystemDialogPresenter
    {
    }
}
