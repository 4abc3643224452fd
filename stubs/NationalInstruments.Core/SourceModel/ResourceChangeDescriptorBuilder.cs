// Stand-in for the host's ResourceChangeDescriptorBuilder: only the members this plug-in calls.
namespace NationalInstruments.SourceModel
{
    public class ResourceChangeDescriptorBuilder
    {
    }
}
