/*
 * List and sequence helpers: append one element by copying a sequence into a new list, draw a
 * random index or element, and remove or replace the items a predicate matches, changing the list
 * in place and returning it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlreNor.Tools.Extensions
{
    public static class IEnumerableExtensions
    {
        /// <summary>
        /// Add a new element in lazy enumeration
        /// </summary>
        /// <param name="source">Base of the enumeration</param>
        /// <param name="newElem">New element</param>
        /// <typeparam name="X">Enumeration type</typeparam>
        /// <returns></returns>
        public static IEnumerable<X> Add<X>(this IEnumerable<X> source, X newElem)
        {
            // The source is fully enumerated now, so the result is a snapshot and not lazy; the
            // source itself is left unchanged.
            var list = new List<X>();
            foreach (var elem in source)
            {
                list.Add(elem);
            }
            list.Add(newElem);
            return list.AsEnumerable();
        }

        public static int GetRandomIndex<X>(this List<X> list)
        {
            // Null or empty lists give 0; GetRandomElement handles that case itself by returning
            // default before indexing.
            if (list == null || list.Count == 0)
                return 0;
            return Random.Range(0, list.Count);
        }

        public static X GetRandomElement<X>(this List<X> list)
        {
            if (list == null || list.Count == 0)
                return default(X);
            return list[list.GetRandomIndex()];
        }

        public static List<X> RemoveFilter<X>(this List<X> list, System.Func<X, bool> filter)
        {
            for (int i = list.Count - 1; i >= 0; i--)
            {
                var current = list[i];
                if (filter.Invoke(current))
                    list.Remove(current);
            }
            return list;
        }

        public static List<X> ReplaceFilter<X>(this List<X> list, X newElement, System.Func<X, bool> filter)
        {
            for (int i = list.Count - 1; i >= 0; i--)
            {
                var current = list[i];
                if (filter.Invoke(current))
                {
                    list.Remove(current);
                    // The replacement is appended at the end, and the loop only moves downward, so
                    // appended items are never tested by filter; the count stays the same.
                    list.Add(newElement);
                }
            }
            return list;
        }
    }
}
