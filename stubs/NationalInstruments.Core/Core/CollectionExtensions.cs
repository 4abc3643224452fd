// Stand-in for the host's collection extensions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.Core
{
    public static class CollectionExtensions
    {
        /// <summary>Wraps one item in a sequence.</summary>
        public static IEnumerable<T> ToEnumerable<T>(this T item)
        {
            yield return item;
        }

        /// <summary>Leaves out the null items.</summary>
        public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> source)
            where T : class => source.Where(x => x != null);

        /// <summary>Adds the items to the list.</summary>
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
            {
                list.Add(item);
            }
        }

        /// <summary>Gets the index of the first item that matches, or -1.</summary>
        public static int FindIndex<T>(this IList<T> list, Predicate<T> match)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (match(list[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>Removes the items that match.</summary>
        public static void RemoveWhere<T>(this IList<T> list, Func<T, bool> match)
        {
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (match(list[i]))
                {
                    list.RemoveAt(i);
                }
            }
        }

        /// <summary>Gets whether both sequences hold the same items, in any order.</summary>
        public static bool UnorderedEquals<T>(this IEnumerable<T> first, IEnumerable<T> second)
        {
            if (first == null || second == null)
            {
                return first == null && second == null;
            }
            var rest = second.ToList();
            return first.All(rest.Remove) && rest.Count == 0;
        }
    }
}
