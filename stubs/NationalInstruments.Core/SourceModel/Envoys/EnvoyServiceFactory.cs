// Stand-in for the host's EnvoyServiceFactory: creates a service for each document it binds to.
namespace NationalInstruments.SourceModel.Envoys
{
    public abstract class EnvoyServiceFactory
    {
        /// <summary>Creates a service.</summary>
        public EnvoyService Create() => CreateService();

        /// <summary>Creates a service.</summary>
        protected abstract EnvoyService CreateService();
    }
}
