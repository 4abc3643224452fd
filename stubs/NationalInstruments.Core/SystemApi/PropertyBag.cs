// Stand-in for the host's PropertyBag: attribute values of one resource, with the set of changed attributes.
using System.Collections;
using System.Collections.Generic;

namespace NationalInstruments.SystemApi
{
    public class PropertyBag : IReadOnlyPropertyBag
    {
        private readonly Dictionary<AttributeTag, object> _properties = new Dictionary<AttributeTag, object>();
        private readonly HashSet<AttributeTag> _changedTags = new HashSet<AttributeTag>();

        /// <summary>Gets the services the resource offers.</summary>
        public ISet<ServiceType> Services { get; } = new HashSet<ServiceType>();

        /// <summary>Gets the attributes set since the bag was made or last marked unchanged.</summary>
        public IEnumerable<AttributeTag> ChangedTags => _changedTags;

        public object this[AttributeTag tag]
        {
            get => _properties[tag];
            set => SetProperty(tag, value);
        }

        public void SetProperty(AttributeTag tag, object value)
        {
            _properties[tag] = value;
            _changedTags.Add(tag);
        }

        public void SetPropertyChanged(AttributeTag tag, bool changed)
        {
            if (changed)
            {
                _changedTags.Add(tag);
            }
            else
            {
                _changedTags.Remove(tag);
            }
        }

        public bool ContainsProperty(AttributeTag tag) => _properties.ContainsKey(tag);

        public SysProperty GetPropertyOrDefault(AttributeTag tag, object defaultValue)
        {
            return new SysProperty(_properties.TryGetValue(tag, out var value) ? value : defaultValue);
        }

        public bool HasService(ServiceType service) => Services.Contains(service);

        public PropertyBag Clone()
        {
            var clone = new PropertyBag();
            foreach (var property in _properties)
            {
                clone._properties[property.Key] = property.Value;
            }
            clone._changedTags.UnionWith(_changedTags);
            clone.Services.UnionWith(Services);
            return clone;
        }

        public IEnumerator<KeyValuePair<AttributeTag, object>> GetEnumerator() => _properties.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
