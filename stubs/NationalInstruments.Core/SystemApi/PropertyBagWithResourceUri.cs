// Stand-in for the host's PropertyBagWithResourceUri: a resource's bag with the resource's URI.
namespace NationalInstruments.SystemApi
{
    public class PropertyBagWithResourceUri
    {
        public PropertyBagWithResourceUri(PropertyBag bag, string resourceUri)
        {
            Bag = bag;
            ResourceUri = resourceUri;
        }

        public PropertyBag Bag { get; }

        public string ResourceUri { get; }
    }
}
