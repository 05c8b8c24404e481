/*
 * Keeps a one-to-one mapping between two types by holding a forward and a backward dictionary that
 * every mutation updates together, so a lookup works from either side. The Reverse view shares the
 * same two dictionaries with their roles swapped, so a change made through either view is seen by
 * both. Separate overloads take a key of either type for lookup, indexing, containment and
 * copying.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Obrotro.Console.Common
{
    public class TwoWayDictionary<TKeyValue, TValueKey> : IDictionary<TKeyValue, TValueKey>
    {
        readonly IDictionary<TKeyValue, TValueKey> AToB;
        readonly IDictionary<TValueKey, TKeyValue> BToA;
        readonly TwoWayDictionary<TValueKey, TKeyValue> reverse;

        public TwoWayDictionary() : this(null, null) { }
        public TwoWayDictionary(IEqualityComparer<TKeyValue> keyComparer) : this(keyComparer, null) { }
        public TwoWayDictionary(IEqualityComparer<TValueKey> valueComparer) : this(null, valueComparer) { }
        public TwoWayDictionary(IEqualityComparer<TKeyValue> keyComparer, IEqualityComparer<TValueKey> valueComparer)
        {
            this.AToB = keyComparer != null ? new Dictionary<TKeyValue, TValueKey>(keyComparer) : new Dictionary<TKeyValue, TValueKey>();
            this.BToA = valueComparer != null ? new Dictionary<TValueKey, TKeyValue>(valueComparer) : new Dictionary<TValueKey, TKeyValue>();
            // The reverse view is built through the private constructor, which stores the given
            // instance as its own reverse instead of building a new one, so only one pair of views
            // is ever made.
            this.reverse = new TwoWayDictionary<TValueKey, TKeyValue>(this, this.BToA, this.AToB);
        }

        TwoWayDictionary(TwoWayDictionary<TValueKey, TKeyValue> reverse, IDictionary<TKeyValue, TValueKey> atob, IDictionary<TValueKey, TKeyValue> btoa)
        {
            this.AToB = atob;
            this.BToA = btoa;
            this.reverse = reverse;
        }

        public TwoWayDictionary<TValueKey, TKeyValue> Reverse
        {
            get { return this.reverse; }
        }

        #region IDictionary<TKeyValue,TValueKey> Members
        public bool ContainsKey(TKeyValue key)
        {
            return this.AToB.ContainsKey(key);
        }

        public bool ContainsKey(TValueKey key)
        {
            return this.BToA.ContainsKey(key);
        }

        public void Add(TKeyValue key, TValueKey value)
        {
            if (value == null) { throw new ArgumentNullException("value"); }
            if (key == null) { throw new ArgumentNullException("key"); }
            // The duplicate value is rejected before either dictionary changes, and a duplicate
            // key makes AToB.Add throw before BToA is touched, so a failed Add leaves both maps as
            // they were.
            if (this.BToA.ContainsKey(value))
            {
                throw new ArgumentException("value is already in the dictionary", "value");
            }
            this.AToB.Add(key, value);
            this.BToA.Add(value, key);
        }

        public bool Remove(TKeyValue key)
        {
            TValueKey value;
            // The paired value must be found first, because it is the key needed to remove the
            // backward entry.
            if (!this.AToB.TryGetValue(key, out value)) { return false; }
            this.BToA.Remove(value);
            return this.AToB.Remove(key);
        }

        public bool TryGetValue(TKeyValue key, out TValueKey value)
        {
            return this.AToB.TryGetValue(key, out value);
        }

        public bool TryGetValue(TValueKey key, out TKeyValue value)
        {
            return this.BToA.TryGetValue(key, out value);
        }

        public TValueKey this[TKeyValue key]
        {
            get
            {
                return this.AToB[key];
            }
            // Assignment drops whatever pairing the key and the new value each had, so the mapping
            // stays one-to-one. With {1→"a", 2→"b"}, setting this[1] = "b" removes "a" from BToA
            // and 2 from AToB, leaving {1→"b"} with Count 1.
            set
            {
                TValueKey oldValue;
                if (this.AToB.TryGetValue(key, out oldValue)) { this.BToA.Remove(oldValue); }
                TKeyValue oldKey;
                if (this.BToA.TryGetValue(value, out oldKey)) { this.AToB.Remove(oldKey); }
                this.AToB[key] = value;
                this.BToA[value] = key;
            }
        }

        public TKeyValue this[TValueKey key]
        {
            get
            {
                return this.BToA[key];
            }
            // Mirror of the forward setter with the roles swapped: the backward key's old partner
            // and the new forward key's old partner are both unpaired before the two entries are
            // written.
            set
            {
                TKeyValue oldKey;
                if (this.BToA.TryGetValue(key, out oldKey)) { this.AToB.Remove(oldKey); }
                TValueKey oldValue;
                if (this.AToB.TryGetValue(value, out oldValue)) { this.BToA.Remove(oldValue); }
                this.AToB[value] = key;
                this.BToA[key] = value;
            }
        }

        public TValueKey GetValueFromKey(TKeyValue key)
        {
            return this.AToB[key];
        }

        public TKeyValue GetKeyFromValue(TValueKey key)
        {
            return this.BToA[key];
        }

        public ICollection<TKeyValue> Keys
        {
            get { return this.AToB.Keys; }
        }

        public ICollection<TValueKey> Values
        {
            // AToB's values hold the same elements as BToA's keys.
            get { return this.AToB.Values; }
        }
        #endregion
        #region ICollection<KeyValuePair<TKeyValue,TValueKey>> Members

        public IEnumerator<KeyValuePair<TKeyValue, TValueKey>> GetEnumerator()
        {
            return this.AToB.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.AToB.GetEnumerator();
        }

        public void Add(KeyValuePair<TKeyValue, TValueKey> item)
        {
            Add(item.Key, item.Value);
        }

        public void Clear()
        {
            this.AToB.Clear();
            this.BToA.Clear();
        }

        public bool Contains(KeyValuePair<TKeyValue, TValueKey> item)
        {
            return this.AToB.Contains(item);
        }

        public bool Contains(KeyValuePair<TValueKey, TKeyValue> item)
        {
            return this.BToA.Contains(item);
        }

        public void CopyTo(KeyValuePair<TKeyValue, TValueKey>[] array, int arrayIndex)
        {
            this.AToB.CopyTo(array, arrayIndex);
        }

        public void CopyTo(KeyValuePair<TValueKey, TKeyValue>[] array, int arrayIndex)
        {
            this.BToA.CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<TKeyValue, TValueKey> item)
        {
            // Through the collection interface, Dictionary removes a pair only when both key and
            // value match, so a pair that is not in the map leaves BToA unchanged.
            this.BToA.Remove(new KeyValuePair<TValueKey, TKeyValue>(item.Value, item.Key));
            return this.AToB.Remove(item);
        }

        public int Count
        {
            // Both dictionaries hold the same number of entries, because each mutation adds or
            // removes on both sides.
            get { return this.AToB.Count; }
        }

        public bool IsReadOnly
        {
            get { return this.AToB.IsReadOnly; }
        }

        #endregion
    }
}
