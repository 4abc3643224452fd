namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    internal class ManageFeedsDialogViewModel : NationalInstruments.SystemDiagram.Design.IRemoteSystemDialogStateProvider
    {
    }
}
