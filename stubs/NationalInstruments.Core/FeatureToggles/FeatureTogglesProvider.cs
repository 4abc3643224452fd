// Stand-in for the host's base of feature-toggle providers.
namespace NationalInstruments.FeatureToggles
{
    public abstract class FeatureTogglesProvider<TSelf>
    {
        /// <summary>Creates the read of one toggle.</summary>
        protected static FeatureToggleValueCache CreateFeatureToggleValueCache(string name) => new FeatureToggleValueCache(name);
    }
}
