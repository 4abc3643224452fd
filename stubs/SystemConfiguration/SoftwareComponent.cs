// Stand-in for the host's SoftwareComponent: a piece of software on a target or in its feeds, with
// value equality. Read from a component object of the stand-in state: "id", "title", "version",
// "description", "type" (a ComponentType name; default Package, Image for a system image), "required", "depends" and
// "recommends" (arrays of ids), "feed" (the feed that offers it).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.SystemConfiguration
{
    public class SoftwareComponent
    {
        private readonly bool _isRequired;

        public SoftwareComponent(string id, string title, string version, string description, ComponentType componentType, bool isRequired)
        {
            Id = id;
            Title = title;
            Version = version;
            Description = description;
            ComponentType = componentType;
            _isRequired = isRequired;
        }

        public string Id { get; }

        public string Title { get; }

        public string Version { get; }

        public string Description { get; }

        public ComponentType ComponentType { get; }

        /// <summary>Gets the ids this component depends on (stand-in state).</summary>
        internal IReadOnlyList<string> Depends { get; private set; } = new string[0];

        /// <summary>Gets the ids this component recommends (stand-in state).</summary>
        internal IReadOnlyList<string> Recommends { get; private set; } = new string[0];

        /// <summary>Gets whether the component is part of the base system and cannot be removed.</summary>
        public bool IsRequired() => _isRequired;

        internal static SoftwareComponent FromJson(JObject json) => FromJson(json, ComponentType.Package);

        internal static SoftwareComponent FromJson(JObject json, ComponentType defaultType)
        {
            var type = System.Enum.TryParse((string)json["type"], out ComponentType parsed) ? parsed : defaultType;
            return new SoftwareComponent((string)json["id"], (string)json["title"] ?? (string)json["id"], (string)json["version"],
                (string)json["description"] ?? string.Empty, type, (bool?)json["required"] ?? false)
            {
                Depends = Ids(json["depends"]),
                Recommends = Ids(json["recommends"]),
            };
        }

        internal JObject ToJson()
        {
            return new JObject
            {
                ["id"] = Id, ["title"] = Title, ["version"] = Version, ["description"] = Description,
                ["type"] = ComponentType.ToString(), ["required"] = _isRequired,
                ["depends"] = new JArray(Depends), ["recommends"] = new JArray(Recommends),
            };
        }

        private static string[] Ids(JToken token) => (token as JArray ?? new JArray()).Select(t => (string)t).ToArray();

        public override bool Equals(object obj) =>
            obj is SoftwareComponent other && other.Id == Id && other.Version == Version && other.ComponentType == ComponentType;

        public override int GetHashCode() => (Id, Version, ComponentType).GetHashCode();

        public override string ToString() => $"{Id} {Version}";
    }
}
