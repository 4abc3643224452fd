// Stand-in for the host's model content: an in-memory tree node with a symbol->value table, so the
// example and the tests can build a model tree for the plug-in to read and write.
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.SourceModel
{
    public class SystemModelContent : IProcess
    {
        private readonly Dictionary<DynamicPropertySymbol, object> _values = new Dictionary<DynamicPropertySymbol, object>();
        private readonly List<SystemModelContent> _children = new List<SystemModelContent>();
        private readonly ContentCurator _curator;

        /// <param name="curator">Given for the root of a document's tree; children use their root's.</param>
        public SystemModelContent(string name, ProcessKind kind = null, ContentCurator curator = null)
        {
            Name = name;
            Kind = kind;
            _curator = curator;
        }

        public string Name { get; }

        public ProcessKind Kind { get; }

        /// <summary>Gets or sets whether this content is the root of the items made from one catalog item.</summary>
        public bool IsCatalogItemRoot { get; set; }

        public SystemModelContent Parent { get; private set; }

        public IReadOnlyList<SystemModelContent> Children => _children;

        public ContentCurator Curator => _curator ?? Parent?.Curator;

        public IEnumerable<ISystemModelContent> SelfAndAncestorContent
        {
            get
            {
                for (var content = this; content != null; content = content.Parent)
                {
                    yield return content;
                }
            }
        }

        public IEnumerable<ISystemModelContent> SelfAndDescendantContent => SelfAndDescendants();

        public IEnumerable<IProcess> SelfAndDescendantProcesses => SelfAndDescendants();

        /// <summary>Adds a child and returns it.</summary>
        public SystemModelContent Add(SystemModelContent child)
        {
            child.Parent = this;
            _children.Add(child);
            return child;
        }

        /// <summary>Sets a value (null removes it).</summary>
        public void SetValue(DynamicPropertySymbol symbol, object value)
        {
            if (value == null)
            {
                _values.Remove(symbol);
            }
            else
            {
                _values[symbol] = value;
            }
        }

        public bool TryGetValue<T>(DynamicPropertySymbol<T> symbol, out T value)
        {
            if (_values.TryGetValue(symbol, out var stored) && stored is T typed)
            {
                value = typed;
                return true;
            }
            value = default;
            return false;
        }

        private IEnumerable<SystemModelContent> SelfAndDescendants()
        {
            return new[] { this }.Concat(_children.SelectMany(c => c.SelfAndDescendants()));
        }

        public override string ToString() => Name;
    }
}
