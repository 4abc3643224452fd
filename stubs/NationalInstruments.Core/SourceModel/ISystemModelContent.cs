// Stand-in for the host's ISystemModelContent: an item of the system model tree and its symbol values.
using System.Collections.Generic;

namespace NationalInstruments.SourceModel
{
    public interface ISystemModelContent
    {
        /// <summary>Gets this content and then its ancestors, nearest first.</summary>
        IEnumerable<ISystemModelContent> SelfAndAncestorContent { get; }

        /// <summary>Gets this content and everything under it, depth first.</summary>
        IEnumerable<ISystemModelContent> SelfAndDescendantContent { get; }

        /// <summary>Gets the kind of the content.</summary>
        ProcessKind Kind { get; }

        /// <summary>Gets the curator of the document the content is in; null when it is in none.</summary>
        ContentCurator Curator { get; }

        /// <summary>Gets the value of the symbol if the content has one of type <typeparamref name="T"/>.</summary>
        bool TryGetValue<T>(DynamicPropertySymbol<T> symbol, out T value);
    }
}
