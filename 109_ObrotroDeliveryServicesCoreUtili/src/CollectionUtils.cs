/*
 * Compares sequences element by element, tests for null or empty, formats items as text, converts
 * and grows arrays, and adds or removes items in collections. Every IsEqualTo overload ends in the
 * three-argument version: the two-argument one passes a null comparer, which becomes the default
 * comparer, and the non-generic one first wraps both sides with OfType<object>. Each method works
 * only on its arguments and keeps no shared state.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    public static class CollectionUtils
    {
        public static bool IsEqualTo<T>(this IEnumerable<T> current, IEnumerable<T> compareWith, IEqualityComparer<T> comparer)
        {
// Reference equality comes first, so the same instance, or two nulls, counts as equal.
if (current == compareWith)
				return true;
			if (current == null || compareWith == null)
				return false;
			// Count() may walk each sequence once before the pairwise pass; unequal lengths give
			// false early.
			if (current.Count() != compareWith.Count())
				return false;
			if (comparer == null)
				comparer = System.Collections.Generic.EqualityComparer<T>.Default;
			using (var e1 = current.GetEnumerator())
			using (var e2 = compareWith.GetEnumerator())
			{
				// With equal counts both enumerators run out together, so this stops at the end or
				// at the first unequal pair, e.g. [1,2] against [1,3] stops at the second pair.
				while (e1.MoveNext() && e2.MoveNext())
				{
					if (!comparer.Equals(e1.Current, e2.Current))
					{
						return false;
					}
				}
				return true;
			}
        }

	    public static bool IsEqualTo<T>(this IEnumerable<T> current, IEnumerable<T> compareWith)
	    {
		    return IsEqualTo(current, compareWith, null);
	    }

        public static  bool IsEqualTo(this IEnumerable value, IEnumerable compareList)
        {
            // OfType drops null elements, so nulls take no part in the length check or the
            // comparison.
            return value.OfType<object>().IsEqualTo(compareList.OfType<object>());
        }

        public static bool IsNullOrEmpty<T>(this T[] array)
        {
            return (array == null) || (array.Length == 0);
        }

        public static bool IsNullOrEmpty<T>(this IList<T> list)
        {
            return (list == null) || (list.Count == 0);
        }

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> values)
        {
            // Count() walks the whole sequence when it is not a collection.
            return (values == null) || (values.Count() == 0);
        }

        public static String ToArrayString<T>(IEnumerable<T> items)
        {
            if (items == null) return "";

            // Null items become empty text, e.g. [1,null,3] gives "[1,,3]".
            return String.Format("[{0}]", String.Join(",", items.Select(item => item == null ? "" : item.ToString()).ToArray()));
        }

        public static TResult[] ConvertArray<TSource, TResult>(TSource[] source, Func<TSource, TResult> converter)
        {
            // The converter is checked before the source, so a missing converter throws even when
            // the source is null.
            if (converter == null) { throw new ArgumentNullException("converter"); }
            if (source == null) { return null; }
            int length = source.Length;
            TResult[] resultArray = new TResult[length];
            for (int index = 0; index < length; index++)
            {
                resultArray[index] = converter(source[index]);
            }
            return resultArray;
        }

        public static TResult[] ConvertArray<TSource, TResult>(IEnumerable<TSource> source, Func<TSource, TResult> converter)
        {
            if (converter == null) { throw new ArgumentNullException("converter"); }
            if (source == null) { return null; }
            // The count sizes the result array and the foreach then enumerates the source a second
            // time.
            int length = source.Count();
            TResult[] resultArray = new TResult[length];
            int i = 0;
            foreach (TSource obj in source)
            {
                resultArray[i] = converter(obj);
                i++;
            }
            return resultArray;
        }

        public static void ExtendArray<T>(ref T[] originalArray, params T[] newItems)
        {
            int lenOriginalArray = originalArray.Length;
            int lenNewItems = newItems.Length;
            // Array.Resize puts a longer array holding the old items into the ref variable, and
            // Copy appends the new items after them, e.g. [a,b] plus c gives [a,b,c].
            Array.Resize<T>(ref originalArray, lenOriginalArray + lenNewItems);
            Array.Copy(newItems, 0, originalArray, lenOriginalArray, lenNewItems);
        }

        public static void AddRange<T>(this ICollection<T> destination, IEnumerable<T> source)
        {
            // A List<T> uses its own AddRange, and any other collection takes the items one by
            // one.
            List<T> list = destination as List<T>;
            if (list != null)
            {
                list.AddRange(source);
            }
            else
            {
                foreach (T item in source)
                {
                    destination.Add(item);
                }
            }
        }

        public static void RemoveAll<T>(this ICollection<T> collection, Func<T, bool> match)
        {
            for (int i = 0; i < collection.Count; i++)
            {
                T item = collection.ElementAt(i);

                if (match(item))
                {
                    collection.Remove(item);
                    // Stepping back makes the next pass read this index again, because removal
                    // shifts the following item into it.
                    i--;
                }
            }
        }
    }
}
