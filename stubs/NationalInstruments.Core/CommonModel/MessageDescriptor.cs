// Stand-in for the host's MessageDescriptor: only the members this plug-in calls.
namespace NationalInstruments.CommonModel
{
    public class MessageDescriptor
    {
    }
}
