// Stand-in helper: writes property bags as JSON objects (attribute name -> value) and reads them back, so
// the stand-in systems-management service keeps a target's resources in the network's JSON state and
// passes bags in function arguments and return data. Attributes are named as the host's tag fields
// (e.g. "ModelName", "TcpIPv4Address0+1"); a tag without a name is written as its hex id ("0x0D026000").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using NationalInstruments.SystemApi;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.StandIn
{
    public static class PropertyBagJson
    {
        private static readonly Dictionary<string, AttributeTag> _namedTags = new[] { typeof(AttributeTag), typeof(SystemAttribute), typeof(NetworkAttribute) }
            .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static))
            .Where(f => f.FieldType == typeof(AttributeTag))
            .ToDictionary(f => f.Name, f => (AttributeTag)f.GetValue(null));

        /// <summary>Gets the tag of an attribute name.</summary>
        public static AttributeTag TagFromName(string name)
        {
            var parts = name.Split('+');
            if (_namedTags.TryGetValue(parts[0], out var tag))
            {
                return parts.Length > 1 ? tag + int.Parse(parts[1], CultureInfo.InvariantCulture) : tag;
            }
            if (name.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return new AttributeTag(uint.Parse(name.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture), PropertyType.String);
            }
            throw new FormatException("Unknown attribute name: " + name);
        }

        /// <summary>Writes the bag's attributes (or only the given ones it holds) as a JSON object.</summary>
        public static JObject ToJson(IReadOnlyPropertyBag bag, IEnumerable<AttributeTag> only = null)
        {
            var json = new JObject();
            foreach (var property in bag.Where(p => only == null || only.Contains(p.Key)))
            {
                json[property.Key.ToString()] = property.Value == null ? JValue.CreateNull() : JToken.FromObject(property.Value);
            }
            return json;
        }

        /// <summary>Reads a bag (with no attribute marked changed) from a JSON object.</summary>
        public static PropertyBag FromJson(JObject properties, IEnumerable<ServiceType> services = null)
        {
            var bag = new PropertyBag();
            foreach (var property in properties?.Properties() ?? Enumerable.Empty<JProperty>())
            {
                var tag = TagFromName(property.Name);
                bag.SetProperty(tag, ToValue(property.Value));
                bag.SetPropertyChanged(tag, false);
            }
            bag.Services.UnionWith(services ?? Enumerable.Empty<ServiceType>());
            return bag;
        }

        /// <summary>Writes resources as a JSON array of { "uri", "properties" }.</summary>
        public static JArray ToJson(IEnumerable<PropertyBagWithResourceUri> resources, bool changedOnly = false)
        {
            return new JArray(resources.Select(r => new JObject
            {
                ["uri"] = r.ResourceUri,
                ["properties"] = ToJson(r.Bag, changedOnly ? r.Bag.ChangedTags.ToList() : null),
            }));
        }

        /// <summary>Reads resources from a JSON array of { "uri", "properties" }.</summary>
        public static IEnumerable<PropertyBagWithResourceUri> ResourcesFromJson(JToken resources)
        {
            return (resources as JArray ?? new JArray()).OfType<JObject>()
                .Select(r => new PropertyBagWithResourceUri(FromJson(r["properties"] as JObject), (string)r["uri"]))
                .ToList();
        }

        private static object ToValue(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Integer: return (int)token;
                case JTokenType.Boolean: return (bool)token;
                case JTokenType.Date: return ((DateTime)token).ToUniversalTime();
                case JTokenType.Float: return (double)token;
                case JTokenType.Null: return null;
                default: return token.Type == JTokenType.String ? (string)token : token.ToString();
            }
        }
    }
}
