// Stand-in for the host's ResourceTags: the attributes to populate on one resource.
using System.Collections.Generic;
using NationalInstruments.SystemApi;

namespace NationalInstruments.SystemsManagement.Sms
{
    public class ResourceTags
    {
        public ResourceTags(string resourceUri, IEnumerable<AttributeTag> tagsToPopulate)
        {
            ResourceUri = resourceUri;
            TagsToPopulate = tagsToPopulate;
        }

        public string ResourceUri { get; }

        public IEnumerable<AttributeTag> TagsToPopulate { get; }
    }
}
