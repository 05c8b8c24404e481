using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// Extension helpers for lists, sequences, sets and dictionaries. Most methods reject null
    /// arguments with ArgumentNullException, and the ones that accept null say so.
    /// </summary>
    public static class ListUtilities
    {
        public static void RemoveItems<T>(this IList<T> items, Func<T, bool> shouldRemove)
        {
            if (items == null) throw new ArgumentNullException("items");
            if (shouldRemove == null) throw new ArgumentNullException("shouldRemove");

            // Walks from the end so that RemoveAt never shifts an item that has not been checked
            // yet. A forward walk would skip the item that follows each removed one.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (shouldRemove(items[i]))
                    items.RemoveAt(i);
            }
        }
        public static void RemoveItems<T>(this IList<T> items, IEnumerable<T> itemsToRemove)
        {
            if (itemsToRemove == null) throw new ArgumentNullException("itemsToRemove");

            // Matching is by object reference, so an item is removed only if that same instance is
            // in itemsToRemove, even when Equals is overridden. For value types each item is boxed
            // separately, so no two references are ever equal.
            var blackList = new HashSet<T>(itemsToRemove, new ObjectReferenceEqualityComparer<T>());
            items.RemoveItems(blackList.Contains);
        }

        public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            if (list == null) throw new ArgumentNullException("list");
            // A null source is treated as empty, so the list stays as it was.
            if (items == null) return;

            foreach (T item in items)
                list.Add(item);
        }

        public static void ClearAndAddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            if (list == null) throw new ArgumentNullException("list");

            // The list is cleared before the source is read. With a null source the list ends up
            // empty.
            list.Clear();
            AddRange(list, items);
        }

        public static void ForEach<T>(this IEnumerable<T> list, Action<T> action)
        {
            if (list == null) throw new ArgumentNullException("list");
            if (action == null) throw new ArgumentNullException("action");

            foreach (T item in list)
                action(item);
        }

        /// <summary>
        /// Values the as string.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="removeDuplicates">if set to <c>true</c> [remove duplicates].</param>
        public static string ValuesAsString<T>(this IEnumerable<T> items, bool removeDuplicates)
        {
            // The removeDuplicates flag also turns sorting on, and matching is always
            // case-insensitive in this overload.
            return ValuesAsString(items, removeDuplicates, removeDuplicates, true);
        }

        /// <summary>
        /// Valueses as string.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="removeDuplicates">if set to <c>true</c> [remove duplicates].</param>
        /// <param name="sortItems">if set to <c>true</c> [sort items].</param>
        /// <param name="caseInsensitive">if set to <c>true</c> [case insensitive].</param>
        public static string ValuesAsString<T>(this IEnumerable<T> items, bool removeDuplicates, bool sortItems, bool caseInsensitive)
        {
            // Null and empty input both give the EmptyField resource, not an empty string.
            if (items == null)
                return Properties.Resources.EmptyField;

            // The input is enumerated only once, so single-pass sequences work here.
            var list = items.ToList();
            if (!list.Any())
                return Properties.Resources.EmptyField;

            IEnumerable<string> valuesAsString;
            if (removeDuplicates)
            {
                // remove duplicates, retaining the original order
                var returnList = new List<string>();
                // With caseInsensitive, "Abc" and "abc" count as one value and the first spelling
                // seen is kept. Ordinal matching keeps both.
                var values = new HashSet<string>(caseInsensitive ? StringComparer.CurrentCultureIgnoreCase : StringComparer.Ordinal);
                // Every item is turned into text with ToString(), so a null item throws
                // NullReferenceException.
                foreach (String valueAsString in (from value in list select value.ToString())
                                                    .Where(valueAsString => !values.Contains(valueAsString)))
                {
                    returnList.Add(valueAsString);
                    values.Add(valueAsString);
                }
                valuesAsString = returnList;

            }
            else valuesAsString = list.Select(x => x.ToString());

            // Sorting runs after duplicates are removed. OrderBy is stable, so values that compare
            // equal keep the order they were first seen in.
            if (sortItems)
                valuesAsString = valuesAsString.OrderBy(x => x, (caseInsensitive ? StringComparer.CurrentCultureIgnoreCase : StringComparer.Ordinal));

            var sb = new System.Text.StringBuilder();
            var firstLine = true;
            foreach (string valueAsString in valuesAsString)
            {
                // The separator goes only between values: three values give a, separator, b,
                // separator, c.
                if (!firstLine)
                    sb.Append(Properties.Resources.ListSeparator);
                sb.Append(valueAsString);
                firstLine = false;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Values the as string.
        /// </summary>
        /// <param name="items">The items.</param>
        public static string ValuesAsString<T>(this IEnumerable<T> items)
        {
            // No duplicate removal and no sorting, so values appear in input order.
            return ValuesAsString(items, false);
        }

        public static int FindIndex<T>(this IEnumerable<T> items, Func<T, bool> condition)
        {
            if (items == null)
                throw new ArgumentNullException("items");

            if (condition == null)
                throw new ArgumentNullException("condition");

            // The position is counted in enumeration order. The result is -1 when nothing matches.
            int iter = 0;
            foreach (T item in items)
            {
                if (condition(item))
                    return iter;
                iter++;
            }

            return -1;
        }

        /// <summary>
        /// Makes existingItems match newItems by walking both sorted lists side by side. Existing
        /// instances that match are updated in place rather than replaced. For example, existing
        /// [1,3,5] and new [2,3] become: remove 1, insert 2, update 3, remove 5, giving [2,3].
        /// </summary>
        public static void SynchronizeLists<T>(this IList<T> existingItems, IEnumerable<T> newItems, Action<T, T> updateItem, Func<T, T, int> sortCompare)
        {
            // We iterate with an index, allowing to update in place if needed, or add/remove items.
            // We can possibly get a new list from the data that was already sorted (because it was inserted in the same order)
            // So we try to reproduce it to compare non-sequentially
            // This code assumes both lists are ordered when it performs the operations;
            // maintaining the new order once it has decided if we should add or remove.
            var newItemsList = newItems.ToList();
            // Both lists must be ordered by the same comparer for the side-by-side walk to pair
            // items correctly. As a side effect, existingItems ends up sorted.
            existingItems.SortList(sortCompare);
            newItemsList.Sort((item1, item2) => sortCompare(item1, item2)); 

            int index = 0;
            while (index < existingItems.Count())
            {
                if (index < newItemsList.Count)
                {
                    T existingItem = existingItems[index];
                    T newItem = newItemsList[index];
                    // The existing item sorts before the current new item, so it has no
                    // counterpart. It is removed, and index stays put so the next existing item is
                    // checked.
                    if (sortCompare(existingItem, newItem) < 0)
                    {
                        // _currentItems item does not exist in newItems.
                        existingItems.RemoveAt(index);
                    }
                    else if (sortCompare(existingItem, newItem) > 0)
                    {
                        // newItem item does not exist in existingItems.
                        existingItems.Insert(index, newItem);
                        // Positions before index always equal the same positions of newItemsList.
                        // After the insert, the displaced existing item is compared with the next
                        // new item.
                        index++;
                    }
                    else
                    {
                       // same items, overwrite.
                       updateItem(existingItem, newItem);
                        // updateItem gets the existing instance first. That instance stays in the
                        // list and the new one is not stored.
                        index++;
                    }
                }
                else
                {
                    // The new list has run out, so every remaining existing item is surplus.
                    existingItems.RemoveAt(index);
                }
            }

            // Add the refresh any new items that were not in _currentItems.
            for (int newIndex = existingItems.Count(); newIndex < newItemsList.Count; newIndex++)
                existingItems.Add(newItemsList[newIndex]);
        }

        /// <summary>
        /// Empty and single-item lists count as sorted, and equal neighbours are allowed.
        /// </summary>
        public static bool IsSortedAscending<T>(this IList<T> collection, Func<T, T, int> sortCompare)
        {
            for (int index = 0; index < collection.Count - 1; index++)
            {
                if (sortCompare(collection[index], collection[index+1]) > 0)
                {
                    return false;
                }
            }
            return true;
        }

        public static void SortList<T>(this IList<T> collection, Func<T, T, int> sortCompare)
        {
            // This is some if a performance hack to sort in place. 
            // Uses the native Sort (quicker than List's since it avoids extra copies) if it is already the given type.
            // Otherwise it generates a list to sort and updates the originating array after sorting.

            if (IsSortedAscending(collection, sortCompare))
            {
                // Input that is already in order is left untouched. This matters because List.Sort
                // and Array.Sort are not stable and could swap equal items.
                return;
            }

            List<T> collectionAsList = collection as List<T>;
            if (collectionAsList != null)
            {
                // Sorting happens in place on the caller's own list, so other references to it see
                // the new order.
                collectionAsList.Sort((x,y) => sortCompare(x,y));
                return;
            }

            T[] collectionAsArray = collection as T[];
            if (collectionAsArray != null)
            {
                Array.Sort(collectionAsArray, (x,y) => sortCompare(x,y));
                return;
            }

            // Doesn't implement List<> sort.
            var sortedItems = collection.ToList();
            // Items are sorted in a copy and written back through the indexer. This needs a
            // writable indexer; a read-only IList throws here.
            sortedItems.Sort((x, y) => sortCompare(x, y));
            for (int index = 0; index < collection.Count; index++)
            {
                collection[index] = sortedItems[index];
            }
        }

        public static HashSet<TOut> ToHashSet<TOut, TIn>(this IEnumerable<TIn> input, Func<TIn, TOut> elementSelector)
        {
            // Uses the default equality comparer, so items whose selected keys are equal collapse
            // into one entry.
            HashSet<TOut> hashSet = new HashSet<TOut>();
            foreach (var item in input)
            {
                hashSet.Add(elementSelector(item));
            }

            return hashSet;
        }

        public static HashSet<TOut> ToHashSet<TOut, TIn>(
            this IEnumerable<TIn> input, IEqualityComparer<TOut> comparer, Func<TIn, TOut> elementSelector)
        {
            HashSet<TOut> hashSet = new HashSet<TOut>(comparer);
            foreach (var item in input)
            {
                hashSet.Add(elementSelector(item));
            }

            return hashSet;
        }

        public static IEnumerable<T> SelectUnique<T>(this IEnumerable<T> list, Func<T, object> uniqueProperty)
        {
            // Keeps the first item of each key group, in first-seen order. Keys are compared with
            // their default equality.
            return list.GroupBy(uniqueProperty).Select(group => @group.First());
        }

        public static IEnumerable<T> SelectUnique<T>(this IEnumerable<T> list)
        {
            return list.GroupBy(x => x).Select(group => group.First());
        }

        public static bool ContentsAreEqual<T>(this IList<T> list, IList<T> compareList)
        {
            // The same instance is always equal to itself.
            if (ReferenceEquals(list, compareList))
                return true;

            if (list.Count != compareList.Count)
                return false;

            for (int index = 0; index < list.Count(); index++)
            {
                // Order matters and Equals is called on the first list's items, so a null item in
                // it throws.
                if (!list[index].Equals(compareList[index]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Splits the input list into chunks of a specified size.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Chunk<T>(this IEnumerable<T> input, int chunkSize)
        {
            // This is an iterator method, so the check runs only when enumeration starts, not when
            // Chunk is called.
            if (chunkSize < 1)
            {
                throw new ArgumentException("chunkSize must be larger than 0", "chunkSize");
            }

            // Each chunk gets a new list because the list already yielded belongs to the caller.
            // For example, 5 items with chunkSize 2 give chunks of 2, 2 and 1.
            IList<T> list = new List<T>();
            int index = 0;

            using (var enumerator = input.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    list.Add(enumerator.Current);
                    index++;

                    if (index == chunkSize)
                    {
                        index = 0;
                        yield return list;
                        list = new List<T>();
                    }
                }
            }

            // A trailing partial chunk is returned. Empty input yields no chunks at all.
            if (list.Count > 0)
            {
                yield return list;
            }
        }

        /// <summary>
        /// Runs connectAction for each current item. Later adds and removes are tracked only when
        /// the collection raises CollectionChanged.
        /// </summary>
        public static void MonitorConnect<T>(this IEnumerable<T> collection, Func<T, object> connectAction, Action<T, object> disconnectAction)
        {
            var action = new CollectionAction<T>(collection, connectAction, disconnectAction);
            action.Connect();
        }

        public static bool AnyAndAll<T>(this IEnumerable<T> collection, Func<T, bool> predicate)
        {
            // Empty input gives false, and checking stops at the first item that fails.
            bool all = false;
            foreach (var item in collection)
            {
                all = predicate(item);
                if (!all)
                    break;
            }
            return all;
        }

        /// <summary>
        /// Empty input throws. On ties the first minimal item wins because the comparison is
        /// strict.
        /// </summary>
        public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector) where TKey : IComparable
        {
            using (var iterator = source.GetEnumerator())
            {
                if (!iterator.MoveNext())
                {
                    throw new InvalidOperationException("Sequence contains no elements");
                }
                var minSource = iterator.Current;
                var minKey = selector(minSource);
                while (iterator.MoveNext())
                {
                    var candidate = iterator.Current;
                    var candidateProjected = selector(candidate);
                    if (candidateProjected.CompareTo(minKey) < 0)
                    {
                        minSource = candidate;
                        minKey = candidateProjected;
                    }
                }
                return minSource;
            }
        }

        /// <summary>
        /// On ties the first maximal item wins because the comparison is strict.
        /// </summary>
        public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector) where TKey : IComparable
        {
            using (IEnumerator<TSource> enumerator = source.GetEnumerator())
            {
                if (!enumerator.MoveNext())
                {
                    throw new InvalidOperationException("Sequence contains no elements");
                }
                TSource maxSource = enumerator.Current;
                TKey maxKey = selector(maxSource);
                while (enumerator.MoveNext())
                {
                    TSource candidate = enumerator.Current;
                    TKey candidateProjected = selector(candidate);
                    if (candidateProjected.CompareTo(maxKey) > 0)
                    {
                        maxSource = candidate;
                        maxKey = candidateProjected;
                    }
                }
                return maxSource;
            }

        }

        /// <summary>
        /// Adds the range to the collection - in same fashion as List does
        /// </summary>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="target">The target.</param>
        /// <param name="source">The source.</param>
        public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> target, IEnumerable<KeyValuePair<TKey, TValue>> source)
        {
            // A duplicate key throws from Add, and pairs added before it stay in target.
            foreach(var item in source)
            {
                target.Add(item);
            }
        }

        /// <summary>
        /// Only returns valid nullable values in enumerator enumeration.
        /// Allows nullable enumeration of data to be used in foreach.
        /// </summary>
        /// <param name="source"></param>
        public static IEnumerable<T> Values<T>(this IEnumerable<T?> source) where T : struct
        {
            // Skips null entries and unwraps the rest, keeping their order.
            return source.Where(x => x != null).Select(x => x.GetValueOrDefault());
        }

        public static ObservableCollection<T> DeepClone<T>(this ObservableCollection<T> collection)
            where T : ICloneable
        {
            // Null items stay null. How deep each copy goes depends on the item's own Clone.
            return new ObservableCollection<T>(collection.Select(x => x != null ? (T)x.Clone() : default(T)));
        }

        public static List<T> DeepClone<T>(this IList<T> collection)
            where T : ICloneable
        {
            var clone = new List<T>(collection.Count);

            foreach (var item in collection)
            {
                clone.Add(item != null ? (T)item.Clone() : default(T));
            }

            return clone;
        }

        public static HashSet<T> DeepClone<T>(this HashSet<T> collection)
            where T : ICloneable
        {
            HashSet<T> clone;

            // The comparer is carried over so the clone matches items the same way.
            if (collection.Comparer != null)
            {
                clone = new HashSet<T>(collection.Comparer);
            }
            else
            {
                clone = new HashSet<T>();
            }

            foreach (var item in collection)
            {
                clone.Add(item != null ? (T)item.Clone() : default(T));
            }

            return clone;
        }

        public static Dictionary<TKey, TValue> DeepClone<TKey, TValue>(this IDictionary<TKey, TValue> collection)
            where TValue : ICloneable
        {
            Dictionary<TKey, TValue> clone;

            // Only a concrete Dictionary exposes its key comparer. Any other IDictionary gives a
            // clone that uses the default comparer.
            var comparerKeyedDictionary = collection as Dictionary<TKey, TValue>;

            if (comparerKeyedDictionary != null)
            {
                clone = new Dictionary<TKey, TValue>(collection.Count, comparerKeyedDictionary.Comparer);
            }
            else
            {
                clone = new Dictionary<TKey, TValue>(collection.Count);
            }

            foreach (var item in collection)
            {
                clone.Add(
                    item.Key,
                    item.Value != null ? (TValue)item.Value.Clone() : default(TValue));
            }

            return clone;
        }

        /// <summary>
        /// The difference between two lists of items.
        /// </summary>
        /// <typeparam name="T">The type of the item.</typeparam>
        /// <param name="oldList">Previous list.</param>
        /// <param name="newList">New list.</param>
        /// <param name="equalityComparer">A comparer object used to override equality evaluation, may be null.</param>
        /// <returns>The added and removed items, or null if the lists are equal.</returns>
        public static ListDifferences<T> ListDiff<T>(IEnumerable<T> oldList, IEnumerable<T> newList, IEqualityComparer<T> equalityComparer = null)
        {
            if (oldList == null)
            {
                throw new ArgumentNullException("oldList");
            }

            if (newList == null)
            {
                throw new ArgumentNullException("newList");
            }

            // Default comparison to compare items.
            if (equalityComparer == null)
            {
                equalityComparer = EqualityComparer<T>.Default;
            }

            // Except works like a set operation, so duplicates collapse. For example, old [a] and
            // new [a,a,b] give Added [b] and Removed [].
            var items = new ListDifferences<T>(
                newList.Except(oldList, equalityComparer).ToList(),
                oldList.Except(newList, equalityComparer).ToList());

            // Returns null rather than empty lists, so callers must check for null.
            return items.Added.Any() || items.Removed.Any() ? items : null;
        }

        /// <summary>
        /// Compares two lists.
        /// </summary>
        /// <typeparam name="T">The type of items in the collection.</typeparam>
        /// <param name="list1">The first list.</param>
        /// <param name="list2">The second list.</param>
        /// <param name="equalityComparer">A comparer object used to override object equality, may be null.</param>
        /// <returns>A value indicating whether or not the two lists are equal.</returns>
        public static bool ListsMatch<T>(IEnumerable<T> list1, IEnumerable<T> list2, IEqualityComparer<T> equalityComparer = null)
        {
            // Two nulls match; a null and a non-null do not.
            if (list1 == null || list2 == null)
            {
                return list1 == null && list2 == null;
            }

            if (ReferenceEquals(list1, list2))
            {
                return true;
            }

            // If the lists are of different lengths and list lengths are known just by named methods then the lists are not equal.
            // This is performed to defer the enumeration cost for unequal lengths.
            var knownLength1 = QuickLengthOfEnumerable(list1);
            var knownLength2 = QuickLengthOfEnumerable(list2);
            // The shortcut applies only when both counts are known without walking the sequences.
            if (knownLength1.HasValue && knownLength2.HasValue && knownLength1 != knownLength2)
            {
                return false;
            }

            // Default comparison to compare items.
            if (equalityComparer == null)
            {
                equalityComparer = EqualityComparer<T>.Default;
            }

            var enumerator1 = list1.GetEnumerator();
            var enumerator2 = list2.GetEnumerator();

            // iterate through the lists comparing each sequential item until one is not the same or the list has ended
            while (enumerator1.MoveNext())
            {
                // list 2 contains less items than list 1 so return false
                // or the items differ in content
                if (!enumerator2.MoveNext() || !equalityComparer.Equals(enumerator1.Current, enumerator2.Current))
                {
                    // Either list2 ran out first or the item at the same position differs.
                    return false;
                }
            }

            // list2 contains more items than list1, so these lists do not match
            return !enumerator2.MoveNext();
        }

        private static int? QuickLengthOfEnumerable<T>(IEnumerable<T> list)
        {
            // Only ICollection<T> counts as known. Any other sequence gives null and is compared
            // by walking it.
            var collection = list as ICollection<T>;
            if (collection != null)
            {
                return collection.Count;
            }

            return null;
        }


        /// <summary>
        /// Represents a collection wrapper that registers an action handler when objects are added/removed from a collection.
        /// This can either be because the collection is observable (and events can be used) or it is a polling collection (does not implement events)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        private class CollectionAction<T>
        {
            /// <summary>
            /// Tracks which items are connected and keeps the value connectAction returned for
            /// each, so it can be passed back to disconnectAction.
            /// </summary>
            private readonly IEnumerable<T> _collection;
            private readonly Func<T, object> _connectAction;
            private readonly Action<T, object> _disconnectAction;
            /// <summary>
            /// Keyed by item with default equality, so equal items share one entry and a null item
            /// throws.
            /// </summary>
            private readonly Dictionary<T, object> _entered = new Dictionary<T, object>();

            internal CollectionAction(IEnumerable<T> collection, Func<T, object> connectionAction, Action<T, object> disconnectAction)
            {
                _collection = collection;
                _connectAction = connectionAction;
                _disconnectAction = disconnectAction;
            }

            public void Connect()
            {
                var observable = _collection as INotifyCollectionChanged;
                if (observable != null)
                {
                    // The subscription keeps this wrapper alive as long as the collection is.
                    observable.CollectionChanged += OnCollectionChanged;
                }

                Connect(_collection);
            }

            private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                    case NotifyCollectionChangedAction.Remove:
                    case NotifyCollectionChangedAction.Replace:
                        // For Replace, the old items are disconnected before the new ones are
                        // connected.
                        if (e.OldItems != null)
                            Disconnect(e.OldItems.Cast<T>());
                        if (e.NewItems != null)
                            Connect(e.NewItems.Cast<T>());
                        break;
                    case NotifyCollectionChangedAction.Move:
                        // A move does not change which items are present.
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        // The keys are copied because Disconnect removes entries from _entered
                        // while iterating.
                        Disconnect(new List<T>(_entered.Keys));
                        Connect(_collection);
                        break;
                }
            }

            private void Connect(IEnumerable<T> items)
            {
                // With no connectAction nothing is recorded, so removals still call
                // disconnectAction but with null state.
                if (_connectAction != null)
                {
                    // Many connect methods return an unhook method. 
                    foreach (var item in items)
                    {
                        // An item that is already connected is not connected again. A single
                        // removal then disconnects it even if equal copies remain.
                        if (!_entered.ContainsKey(item))
                            _entered[item] = _connectAction(item);
                    }
                }
            }

            private void Disconnect(IEnumerable<T> items)
            {
                foreach (var item in items)
                {
                    object state;
                    // An item that was never recorded gets null state, and disconnectAction is
                    // still called for it.
                    _entered.TryGetValue(item, out state);
                    if (_disconnectAction != null)
                    {
                        _disconnectAction(item, state);
                    }

                    _entered.Remove(item);
                }
            }
        }
    }
}
