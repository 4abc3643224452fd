// Stand-in for the host's SystemApiResource: a discovered resource and its bag.

namespace NationalInstruments.SystemApi.SystemManagement
{
    public class SystemApiResource : IDiscoveryResource
    {
        public SystemApiResource(string resourceId, PropertyBag bag)
        {
            ResourceId = resourceId;
            Bag = bag;
        }

        public string ResourceId { get; }

        public PropertyBag Bag { get; }

        public override string ToString() => ResourceId;
    }
}
