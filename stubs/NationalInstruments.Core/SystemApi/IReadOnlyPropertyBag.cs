// Stand-in for the host's IReadOnlyPropertyBag: the attributes of one resource.
using System.Collections.Generic;

namespace NationalInstruments.SystemApi
{
    public interface IReadOnlyPropertyBag : IEnumerable<KeyValuePair<AttributeTag, object>>
    {
        object this[AttributeTag tag] { get; }

        bool ContainsProperty(AttributeTag tag);

        /// <summary>Gets the value of the attribute, or <paramref name="defaultValue"/> when the bag does not hold it.</summary>
        SysProperty GetPropertyOrDefault(AttributeTag tag, object defaultValue);

        bool HasService(ServiceType service);

        PropertyBag Clone();
    }
}
