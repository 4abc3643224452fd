// Stand-in for the host's EnvoyService: a service attached to a document, with the host at hand.
using NationalInstruments.Composition;

namespace NationalInstruments.SourceModel.Envoys
{
    public abstract class EnvoyService
    {
        /// <summary>Gets or sets the composition host.</summary>
        public ICompositionHost Host { get; set; }
    }
}
