// Stand-in for the host's ResourceChangeDescriptor: a set of symbol changes to deploy to content.
using System.Collections.Generic;

namespace NationalInstruments.SourceModel
{
    public class ResourceChangeDescriptor
    {
        internal ResourceChangeDescriptor(ISystemModelContent content, ResourceChangeMode mode, IReadOnlyDictionary<DynamicPropertySymbol, (object OldValue, object NewValue)> changes)
        {
            Content = content;
            Mode = mode;
            Changes = changes;
        }

        /// <summary>Gets the content that changes.</summary>
        public ISystemModelContent Content { get; }

        /// <summary>Gets how the change is to be deployed.</summary>
        public ResourceChangeMode Mode { get; }

        /// <summary>Gets the changed symbols with their old and new values.</summary>
        public IReadOnlyDictionary<DynamicPropertySymbol, (object OldValue, object NewValue)> Changes { get; }

        /// <summary>Starts a descriptor.</summary>
        public static ResourceChangeDescriptorBuilder CreateBuilder() => new ResourceChangeDescriptorBuilder();

        /// <summary>Gets the new value of the symbol if the descriptor changes it.</summary>
        public bool TryGetNewValue<T>(DynamicPropertySymbol<T> symbol, out T value)
        {
            if (Changes.TryGetValue(symbol, out var change) && change.NewValue is T typed)
            {
                value = typed;
                return true;
            }
            value = default;
            return false;
        }
    }
}
