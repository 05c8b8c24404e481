/*
 * Backs derived objects with named, typed property containers and exposes their values as a
 * non-generic IDictionary. A derived constructor registers each container through AddProperty,
 * which hands it the shared sorted store. Every later assignment converts the value, then writes
 * the raw form into that store, or removes the key when the raw form is null. Dictionary reads,
 * enumeration, Keys, Values and Count come straight from the store. Indexer writes, Add, Remove
 * and Clear go through the named container, so its conversion and read-only rules apply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;


namespace Obrotro.SmartChecks.CheckObjectModel
{
    public abstract class CISObject : IDictionary
    {
        private sealed class PropertyCollection : KeyedCollection<string, IProperty>
        {
            protected override string GetKeyForItem(IProperty item)
            {
                // Keys are lower-cased, so container lookup ignores case. Adding two containers
                // whose names differ only in case makes KeyedCollection throw.
                return item.Name.ToLower();
            }
        }

        public abstract class PropertyContainer<TValue> : IProperty
        {
            System.Type IProperty.Source { set { Source = value; } }

            IDictionary IProperty.Store { set { Store = value; } }

            string IProperty.Name { get { return Name; } set { Name = value; } }

            bool IProperty.IsReadonly { get; set; }

            bool IProperty.IsHidden { get; set; }

            /// <summary>
            /// This is the untyped path the dictionary uses: the incoming object is converted to
            /// TValue, then to the raw form. The getter returns the raw form, not the typed value.
            /// </summary>
            object IProperty.Value
            {
                get
                {
                    return mRawValue;
                }
                set
                {
                    AbortIfReadonly();
                    this.mValue = ValidateAndConvertToValue(value);
                    mRawValue = ValidateAndConvertToRawValue(ref mValue);
                    InsertOrRemove();
                }
            }

            public TValue Value
            {
                get
                {
                    return mValue;
                }
                set
                {
                    AbortIfReadonly();
                    // The converter takes the value by ref, so the typed value kept afterwards is
                    // whatever the converter left in it.
                    mRawValue = ValidateAndConvertToRawValue(ref value);
                    mValue = value;
                    InsertOrRemove();
                }
            }

            /// <summary>
            /// Recomputes and republishes the raw form from the current typed value without
            /// assigning a new one. It is subject to the same read-only check.
            /// </summary>
            public void RefreshValue()
            {
                AbortIfReadonly();
                mRawValue = ValidateAndConvertToRawValue(ref mValue);
                InsertOrRemove();
            }

            protected abstract TValue ValidateAndConvertToValue(object value);

            protected abstract object ValidateAndConvertToRawValue(ref TValue value);

            protected System.Type Source { get; private set; }

            protected string Name { get; private set; }

            private IDictionary Store { get; set; }

            private object mRawValue;

            private TValue mValue;

            private void AbortIfReadonly()
            {
                // A read-only property still accepts assignments while its raw value is null. The
                // first non-null assignment therefore succeeds, and any later one, including
                // setting null, throws.
                if (((IProperty)this).IsReadonly && mRawValue != null)
                {
                    throw new InvalidOperationException(
                        string.Format("Property '{0}' of type '{1}' is readonly and has already been set",
                                      Name, Source));
                }
            }

            /// <summary>
            /// The store is keyed by the name exactly as registered, not lower-cased. A null raw
            /// value removes the key, so the store holds only properties that currently have a
            /// value.
            /// </summary>
            private void InsertOrRemove()
            {
                if (mRawValue != null)
                {
                    Store[Name] = mRawValue;
                }
                else
                {
                    Store.Remove(Name);
                }
            }
        }

        private interface IProperty
        {
            System.Type Source { set; }

            IDictionary Store { set; }

            string Name { get; set; }

            object Value { get; set; }

            bool IsReadonly { get; set; }

            bool IsHidden { get; set; }
        }


        /// <summary>
        /// Containers keyed by lower-cased name. mStore holds their raw values keyed by registered
        /// name and sorted by key, and it is what the dictionary views read.
        /// </summary>
        private PropertyCollection Properties { get; set; }

        private SortedDictionary<string, object> mStore;

        /// <summary>
        /// Resolves a dictionary key to its container. A key that is not a non-whitespace string
        /// throws ArgumentException. An unknown or hidden name throws NotSupportedException, so
        /// hidden properties cannot be read or written through the dictionary even though their
        /// values sit in the store.
        /// </summary>
        private IProperty GetProperty(object name)
        {
            string propertyName = name as string;
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                throw new ArgumentException("Only non whitespace string values are allowed", "name");
            }

            if (0 < Properties.Count)
            {
                var key = propertyName.ToLower();
                if (Properties.Contains(key) && !Properties[key].IsHidden)
                {
                    return Properties[key];
                }
            }

            throw new NotSupportedException(string.Format("{0} does not support property {1}", GetType(), propertyName));
        }

        object IDictionary.this[object key]
        {
            get
            {
                return GetProperty(key).Value;
            }
            set
            {
                GetProperty(key).Value = value;
            }
        }

        /// <summary>
        /// Keys, Values, Count, Contains and enumeration read the store directly. They include
        /// hidden properties that have a value and exclude unset ones. Contains uses the store's
        /// comparer rather than the case-insensitive container lookup.
        /// </summary>
        ICollection IDictionary.Keys { get { return mStore.Keys; } }

        ICollection IDictionary.Values { get { return mStore.Values; } }

        bool IDictionary.IsReadOnly { get { return ((IDictionary)mStore).IsReadOnly; } }

        bool IDictionary.IsFixedSize { get { return ((IDictionary)mStore).IsFixedSize; } }

        int ICollection.Count { get { return mStore.Count; } }

        object ICollection.SyncRoot { get { return ((ICollection)mStore).SyncRoot; } }

        bool ICollection.IsSynchronized { get { return ((ICollection)mStore).IsSynchronized; } }

        /// <summary>
        /// Add succeeds only when the property has no value yet. Adding null to an unset property
        /// does nothing.
        /// </summary>
        void IDictionary.Add(object key, object value)
        {
            var p = GetProperty(key);
            if (p.Value != null)
            {
                throw new ArgumentException(string.Format("A property with the same name '{0}' already exists", key));
            }
            if (value != null)
            {
                p.Value = value;
            }
        }

        /// <summary>
        /// Resets each visible, writable property that has a value. Read-only and hidden ones keep
        /// theirs, so the store can stay non-empty.
        /// </summary>
        void IDictionary.Clear()
        {
            foreach (var p in Properties)
            {
                if (!p.IsHidden && p.Value != null && !p.IsReadonly)
                {
                    p.Value = null;
                }
            }
        }

        bool IDictionary.Contains(object key)
        {
            return ((IDictionary)mStore).Contains(key);
        }

        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)mStore).CopyTo(array, index);
        }

        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            return ((IDictionary)mStore).GetEnumerator();
        }

        void IDictionary.Remove(object key)
        {
            // Removal is an assignment of null, which deletes the store key. On a read-only
            // property that already has a value it throws.
            GetProperty(key).Value = null;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IDictionary)mStore).GetEnumerator();
        }

        protected CISObject()
        {
            mStore = new SortedDictionary<string, object>();
            Properties = new PropertyCollection();
        }

        /// <summary>
        /// Attaches a container to this object. The container receives its name, flags, this
        /// object's store and this object's runtime type for error messages, then joins the lookup
        /// collection.
        /// </summary>
        protected void AddProperty<TValue>(string propertyName, PropertyContainer<TValue> propertyContainer, bool isReadonly = false, bool isHidden = false)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                throw new ArgumentException("Value cannot be null, empty or whitespace", "propertyName");
            }
            if (propertyContainer == null)
            {
                throw new ArgumentNullException("propertyContainer");
            }
            // A container whose name is already set belongs to a property, so reusing it is
            // refused.
            if (((IProperty)propertyContainer).Name != null)
            {
                throw new InvalidOperationException(string.Format("Property container is already in use for property {0}", ((IProperty)propertyContainer).Name));
            }

            ((IProperty)propertyContainer).Name = propertyName;
            ((IProperty)propertyContainer).IsReadonly = isReadonly;
            ((IProperty)propertyContainer).IsHidden = isHidden;
            ((IProperty)propertyContainer).Store = mStore;
            ((IProperty)propertyContainer).Source = GetType();
            Properties.Add((IProperty)propertyContainer);
        }
    }
}
