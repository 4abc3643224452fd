// Stand-in for the host's IDiscoveryModificationContext: how a change service writes discovered values onto the model.
using NationalInstruments.SystemApi;

namespace NationalInstruments.SourceModel
{
    public interface IDiscoveryModificationContext
    {
        /// <summary>Sets the symbol's value on the content.</summary>
        void SetValue<T>(ISystemModelContent content, DynamicPropertySymbol<T> symbol, T value);

        /// <summary>Copies the bag's value of the tag, when it has one, into the symbol on the content.</summary>
        void UpdateSymbolFromBag<T>(IReadOnlyPropertyBag bag, AttributeTag tag, DynamicPropertySymbol<T> symbol, ISystemModelContent content);
    }
}
