namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    internal class ExportConfigurationViewModel : NationalInstruments.SystemDiagram.Design.IRemoteSystemDialogStateProvider
    {
    }
}
