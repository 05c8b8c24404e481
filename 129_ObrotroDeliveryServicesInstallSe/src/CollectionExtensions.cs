/*
 * Extension methods that add to, search and remove from a Collection<T>, using caller-supplied
 * match and filter delegates instead of the element's own equality. The IList overloads wrap their
 * untyped source with MakeEnumerable and forward to the matching Enum overload. Every add path
 * ends in AddWhereEnum, and every remove-by-source path ends in the four-argument RemoveAllEnum.
 * Each Contains call is a linear scan of the collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;


namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
	internal static class CollectionExtensions
	{
		public static bool Contains<T>(
			this Collection<T> list,
			T item,
			Func<T, T, bool> match)
		{
			T found = list.FirstOrDefault(
				cur => match(cur, item)
				);
			return found != null;
		}

		public static bool ContainsEquivalent<T1, T2>(
			this Collection<T1> list,
			T2 item,
			Func<T1, T2, bool> match)
		{
			T1 found = list.FirstOrDefault(
				cur => match(cur, item)
				);
			return found != null;
		}


		public static void AddUnique<T>(
			this Collection<T> dest,
			IList source,
			Func<T, T, bool> comparer)
		{
			AddUniqueEnum(dest, MakeEnumerable<T>(source), comparer);
		}

		public static void AddWhere<T>(
			this Collection<T> dest,
			IList source,
			Func<T, bool> filter)
		{
			AddWhereEnum(dest, MakeEnumerable<T>(source), filter);
		}

		public static void AddUniqueEnum<T>(
			this Collection<T> dest,
			IEnumerable<T> source,
			Func<T, T, bool> comparer)
		{
			// Where is lazy, and each item is added before the next one is tested, so duplicates
			// inside source are caught too: dest {A} with source {B, A, B} adds B only once.
			dest.AddWhereEnum(source, item => !dest.Contains(item, comparer));
		}

		public static void AddWhereEnum<T>(
			this Collection<T> dest,
			IEnumerable<T> source,
			Func<T, bool> filter)
		{
			IEnumerable<T> selection = source.Where(filter);

			foreach (T item in selection)
			{
				dest.Add(item);
			}
		}


		public static void RemoveAll<T>(
			this Collection<T> list,
			IList source)
		{
			RemoveAllEnum(list, MakeEnumerable<T>(source), i => true, (item1, item2) => item1.Equals(item2));
		}
		public static void RemoveAll<T>(
			this Collection<T> list,
			IList source,
			Func<T, T, bool> comparer)
		{
			RemoveAllEnum(list, MakeEnumerable<T>(source), i => true, comparer);
		}
		public static void RemoveAll<T>(
			this Collection<T> list,
			IList source,
			Func<T, bool> filter,
			Func<T, T, bool> comparer)
		{
			RemoveAllEnum(list, MakeEnumerable<T>(source), filter, comparer);
		}

		public static void RemoveAllEnum<T>(
			this Collection<T> list,
			IEnumerable<T> source)
		{
			RemoveAllEnum(list, source, i => true, (item1, item2) => item1.Equals(item2));
		}
		public static void RemoveAllEnum<T>(
			this Collection<T> list,
			IEnumerable<T> source,
			Func<T, T, bool> comparer)
		{
			RemoveAllEnum(list, source, i => true, comparer);
		}
		public static void RemoveAllEnum<T>(
			this Collection<T> list,
			IEnumerable<T> source,
			Func<T, bool> filter,
			Func<T, T, bool> comparer)
		{
			// An item is removed only if it passes filter and comparer finds it in list; the
			// overloads without a filter pass one that accepts everything.
			var selection = source.Where(
				item => filter(item) && list.Contains(item, comparer)
				);

			foreach (var item in selection)
			{
				// Remove matches by the element's Equals, not by comparer.
				list.Remove(item);
			}
		}

		public static void RemoveWhere<T>(
			this Collection<T> list,
			Func<T, bool> filter)
		{
			// ToList takes a snapshot first, because removing from list while enumerating it
			// directly would throw.
			List<T> itemsToRemove = list.Where(filter).ToList();
			foreach (T item in itemsToRemove)
			{
				list.Remove(item);
			}
		}


		/// <summary>
		/// Casts lazily, one element per step, so a wrong element type throws InvalidCastException
		/// only when enumeration reaches it.
		/// </summary>
		private static IEnumerable<T> MakeEnumerable<T>(IList list)
		{
			for (int i = 0; i < list.Count; i++)
			{
				yield return (T)list[i];
			}
		}
	}
}
