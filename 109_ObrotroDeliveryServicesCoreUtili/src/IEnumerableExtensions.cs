using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    public static class IEnumerableExtensions
    {
        /// <summary>
        /// Project each element of a sequence into a new form 
        /// ignoring any null element of the selector function.
        /// </summary>
        /// <typeparam name="T">The type of the elements of source</typeparam>
        /// <typeparam name="TResult">The type of the value returned by selector</typeparam>
        /// <param name="source">A sequence of values to project</param>
        /// <param name="selector">A transform function to apply to each element</param>
        public static IEnumerable<TResult> SelectIgnoringNulls<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (selector == null)
            {
                throw new ArgumentNullException("selector");
            }

            foreach (var element in source)
            {
                var result = selector.Invoke(element);
                if (result != null)
                {
                    yield return result;
                }
            }
        }

        /// <summary>
        /// The items' strings joined with the separator (a null item gives an empty string); "" for null.
        /// </summary>
        public static string ToArrayString<T>(this IEnumerable<T> items, string separator = ",")
        {
            if (items == null)
            {
                return "";
            }
            return string.Join(separator, items.Select(item => item == null ? "" : item.ToString()));
        }

        public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> source) where T : class
        {
            return source.Where(item => item != null);
        }

        /// <summary>
        /// Drops repeated items, keeping the first occurrence of each in the original order.
        /// </summary>
        public static IEnumerable<T> DistinctPreservingOrder<T>(this IEnumerable<T> source, IEqualityComparer<T> comparer = null)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            var seen = new HashSet<T>(comparer ?? EqualityComparer<T>.Default);
            foreach (var item in source)
            {
                if (seen.Add(item))
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Splits the sequence into arrays of at most <paramref name="chunkSize"/> items, in order.
        /// </summary>
        public static List<T[]> ChunkToArrays<T>(this IEnumerable<T> source, int chunkSize)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (chunkSize <= 0)
            {
                throw new ArgumentOutOfRangeException("chunkSize");
            }
            var chunks = new List<T[]>();
            var chunk = new List<T>(chunkSize);
            foreach (var item in source)
            {
                chunk.Add(item);
                if (chunk.Count == chunkSize)
                {
                    chunks.Add(chunk.ToArray());
                    chunk.Clear();
                }
            }
            if (chunk.Count > 0)
            {
                chunks.Add(chunk.ToArray());
            }
            return chunks;
        }

        /// <summary>
        /// Yields items up to and including the first one that matches the predicate.
        /// </summary>
        public static IEnumerable<T> TakeUntil<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            foreach (var item in source)
            {
                yield return item;
                if (predicate(item))
                {
                    yield break;
                }
            }
        }

        /// <summary>
        /// Applies the function to the value, or gives the result type's default when the value is null.
        /// </summary>
        public static TResult IfNotNull<T, TResult>(this T value, Func<T, TResult> func) where T : class
        {
            return value == null ? default(TResult) : func(value);
        }

        /// <summary>
        /// Runs the action on each item of the sequence, in order.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// Each item that occurs more than once (under the comparer, when one is given), listed once,
        /// in the order of first occurrence.
        /// </summary>
        public static IEnumerable<T> Duplicates<T>(this IEnumerable<T> source, IEqualityComparer<T> comparer = null)
        {
            return source.GroupBy(item => item, comparer).Where(group => group.Skip(1).Any()).Select(group => group.Key);
        }
    }
}
