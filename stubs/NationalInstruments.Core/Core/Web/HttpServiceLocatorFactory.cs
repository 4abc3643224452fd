// Stand-in for the host's HttpServiceLocatorFactory: only the members this plug-in calls.
namespace NationalInstruments.Core.Web
{
    public class HttpServiceLocatorFactory
    {
    }
}
