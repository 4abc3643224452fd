// Stand-in for the host's enumerable extensions in the root namespace.
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments
{
    public static class EnumerableExtensions
    {
        /// <summary>Gets whether the sequence has more than <paramref name="count"/> items.</summary>
        public static bool HasMoreThan<T>(this IEnumerable<T> source, int count) => source.Skip(count).Any();

        /// <summary>Wraps one item in a sequence (also reachable from code in the NationalInstruments namespaces without the Core using).</summary>
        public static IEnumerable<T> ToEnumerable<T>(this T item) => Core.CollectionExtensions.ToEnumerable(item);
    }
}
