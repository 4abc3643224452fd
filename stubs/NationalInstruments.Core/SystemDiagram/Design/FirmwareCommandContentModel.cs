// Stand-in for the host's FirmwareCommandContentModel: only the members this plug-in calls.
namespace NationalInstruments.SystemDiagram.Design
{
    public class FirmwareCommandContentModel
    {
    }
}
