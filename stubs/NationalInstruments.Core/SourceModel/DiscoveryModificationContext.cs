// Stand-in for the host's discovery modification context: writes values onto in-memory content
// (SystemModelContent) and records each write, so the example and tests can show them.
using System.Collections.Generic;
using NationalInstruments.SystemApi;

namespace NationalInstruments.SourceModel
{
    public sealed class DiscoveryModificationContext : IDiscoveryModificationContext
    {
        /// <summary>Gets the values written, in order.</summary>
        public List<(ISystemModelContent Content, DynamicPropertySymbol Symbol, object Value)> Writes { get; } =
            new List<(ISystemModelContent, DynamicPropertySymbol, object)>();

        public void SetValue<T>(ISystemModelContent content, DynamicPropertySymbol<T> symbol, T value)
        {
            ((SystemModelContent)content).SetValue(symbol, value);
            Writes.Add((content, symbol, value));
        }

        /// <summary>A bag without the attribute, or with a value of another type, leaves the symbol as it is.</summary>
        public void UpdateSymbolFromBag<T>(IReadOnlyPropertyBag bag, AttributeTag tag, DynamicPropertySymbol<T> symbol, ISystemModelContent content)
        {
            if (bag != null && bag.ContainsProperty(tag) && bag[tag] is T value)
            {
                SetValue(content, symbol, value);
            }
        }
    }
}
