// Stand-in for the host's ExportImportConfigurationDialogOptions: only the members this plug-in calls.
namespace NationalInstruments.SystemDiagram.Design
{
    public class ExportImportConfigurationDialogOptions
    {
    }
}
