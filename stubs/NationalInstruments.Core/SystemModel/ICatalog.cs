// Stand-in for the host's ICatalog and its metadata: what the catalog knows of an item (the stand-in catalog knows nothing it can simulate).
using System.ComponentModel.Composition;
using System.Xml.Linq;
using NationalInstruments.Core;

namespace NationalInstruments.SystemModel
{
    public interface ICatalog
    {
        CatalogMetadata GetMetadata(XName name);
    }

    [Export(typeof(ICatalog))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class Catalog : ICatalog
    {
        public CatalogMetadata GetMetadata(XName name) => new CatalogMetadata();
    }

    public class CatalogMetadata
    {
        /// <summary>Gets the services of the item's kind, or null.</summary>
        public IQueryService Kind { get; set; }

        public CatalogAccessModifier AccessModifier { get; set; }
    }

    public enum CatalogAccessModifier
    {
        Accessible,
    }

    /// <summary>Says which catalog items the kind can create as simulated hardware.</summary>
    public class SimulatedCreationSupportService
    {
        public bool SupportsCreate(XName name) => false;
    }
}
