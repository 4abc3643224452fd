// Stand-in for the host's HttpServiceLocatorFactory: creates locators for a target's web services.
namespace NationalInstruments.Core.Web
{
    public class HttpServiceLocatorFactory
    {
        public virtual HttpServiceLocator CreateHttpServiceLocator(string address)
        {
            return new HttpServiceLocator(address);
        }
    }
}
