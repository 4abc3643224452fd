// Stand-in for the host's UserVisibleException: only the members this plug-in calls.
namespace NationalInstruments.Core
{
    public class UserVisibleException : System.Exception
    {
    }
}
