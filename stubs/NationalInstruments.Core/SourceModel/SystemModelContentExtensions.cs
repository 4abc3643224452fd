// Stand-in for the host's extension methods on model content.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.SourceModel
{
    public static class SystemModelContentExtensions
    {
        /// <summary>Gets whether the content has the symbol and its value is true.</summary>
        public static bool CheckValueIsTrue(this ISystemModelContent content, DynamicPropertySymbol<bool> symbol)
        {
            return content.CheckValue(symbol, v => v);
        }

        /// <summary>Gets whether the content has the symbol and its value passes the check.</summary>
        public static bool CheckValue<T>(this ISystemModelContent content, DynamicPropertySymbol<T> symbol, Func<T, bool> check)
        {
            return content.TryGetValue(symbol, out var value) && check(value);
        }

        /// <summary>Gets whether the content is in a document's tree.</summary>
        public static bool IsRooted(this ISystemModelContent content)
        {
            return content.SelfAndAncestorContent.Last().Curator != null;
        }

        /// <summary>Keeps the content of the given kind.</summary>
        public static IEnumerable<ISystemModelContent> OfKind<TKind>(this IEnumerable<ISystemModelContent> content)
            where TKind : ProcessKind
        {
            return content.Where(c => c.Kind is TKind);
        }

        /// <summary>Keeps the processes of the given kind.</summary>
        public static IEnumerable<IProcess> OfKind<TKind>(this IEnumerable<IProcess> content)
            where TKind : ProcessKind
        {
            return content.Where(c => c.Kind is TKind);
        }
    }
}
