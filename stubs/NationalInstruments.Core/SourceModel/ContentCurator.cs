// Stand-in for the host's curator of a model document: the host the document lives in.
using NationalInstruments.Composition;

namespace NationalInstruments.SourceModel
{
    public sealed class ContentCurator
    {
        public ContentCurator(ICompositionHost host)
        {
            Host = host;
        }

        /// <summary>Gets the composition host.</summary>
        public ICompositionHost Host { get; }
    }
}
