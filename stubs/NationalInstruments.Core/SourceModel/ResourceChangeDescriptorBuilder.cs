// Stand-in for the host's ResourceChangeDescriptorBuilder: builds a ResourceChangeDescriptor.
using System.Collections.Generic;

namespace NationalInstruments.SourceModel
{
    /// <summary>
    /// A symbol given twice keeps its last old and new values; a mode left unset is Request.
    /// </summary>
    public class ResourceChangeDescriptorBuilder
    {
        private readonly Dictionary<DynamicPropertySymbol, (object, object)> _changes = new Dictionary<DynamicPropertySymbol, (object, object)>();
        private ISystemModelContent _content;
        private ResourceChangeMode _mode;

        public ResourceChangeDescriptorBuilder WithContent(ISystemModelContent content)
        {
            _content = content;
            return this;
        }

        public ResourceChangeDescriptorBuilder WithMode(ResourceChangeMode mode)
        {
            _mode = mode;
            return this;
        }

        public ResourceChangeDescriptorBuilder WithSymbolValueChange<T>(DynamicPropertySymbol<T> symbol, object oldValue, object newValue)
        {
            _changes[symbol] = (oldValue, newValue);
            return this;
        }

        public ResourceChangeDescriptor Build() => new ResourceChangeDescriptor(_content, _mode, _changes);
    }
}
