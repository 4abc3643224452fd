// Stand-in for the host's Function: only the members this plug-in calls.
namespace NationalInstruments.SystemsManagement
{
    public class Function
    {
    }
}
