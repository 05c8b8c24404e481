/*
 * Base for a resource made of named multi-valued attributes and named behaviors. Subclasses supply
 * the dictionaries: every read in this class goes through a ForRead accessor and every change
 * through a ForWrite one, which lets a subclass such as ResourceShield copy data only when it is
 * first changed. Typed getters pick values out of the object lists by runtime type, and equality
 * rests on the resource id alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wing.core
{
    public abstract class Resource
    {
        public bool hasAttribute(string name)
        {
            return getAttributesForRead().ContainsKey(name);
        }

        public List<object> this[string name]
        {
            // The stored list itself is returned, not a copy, so changing it alters the resource
            // without passing through getAttributesForWrite.
            get
            {
                List<object> value;
                return getAttributesForRead().TryGetValue(name, out value) ? value : null;
            }
            set
            {
                // Assigning null removes the attribute instead of storing a null list.
                if (value == null)
                {
                    getAttributesForWrite().Remove(name);
                }
                else
                {
                    getAttributesForWrite()[name] = value;
                }
            }
        }

        public T GetAttributeValue<T>(string name, T defaultValue = default(T))
        {
            List<object> objects;
            if (getAttributesForRead().TryGetValue(name, out objects) && objects != null)
            {
                
                // Only the first element is checked: values [5, "x"] read as a string give the
                // default, even though "x" is a string.
                object val = objects.FirstOrDefault();
                if (val is T)
                {
                    return (T)val;
                }
            }

            return defaultValue;
        }

        public T[] GetAttributeValues<T>(string name) where T : class
        {
            List<object> objects;
            if (!getAttributesForRead().TryGetValue(name, out objects) || objects == null)
            {
                return null;
            }

            // OfType skips nulls, so nulls are counted separately to size the array exactly; ["a",
            // 3, null] read as strings gives ["a", null].
            int count = CountWhere<T>(objects) + objects.Count(item => item == null);
            var array = new T[count];
            int i = 0;
            foreach (var value in objects)
            {
                var tValue = value as T;
                if (tValue != null || value == null)
                {
                    array[i++] = tValue;
                }
            }
            return array;
        }

        /**
         * Returns either null, if there are null attributes for the keyword (or no attributes at all), or an array of attribute values. 
         * Type changes applied from source to result type happen via passed converter, and should ensure the returned types are never mixed
         */
        public TResult[] GetAttributeValues<TValue, TResult>(string name, Func<TValue, TResult> converter) where TValue : class
        {
            List<object> objects;
            if (!getAttributesForRead().TryGetValue(name, out objects) || objects == null)
            {
                return null;
            }

            // Unlike the one-type overload, null entries are dropped here, so ["a", null, 2]
            // yields only the converted "a".
            int count = CountWhere<TValue>(objects);
            var array = new TResult[count];
            int i = 0;
            foreach (var value in objects)
            {
                var tValue = value as TValue;
                if (tValue != null)
                {
                    array[i++] = converter.Invoke(tValue);
                }
            }
            return array;
        }

        private static int CountWhere<T>(IEnumerable<object> objects)
        {
            return objects == null ? 0 : objects.OfType<T>().Count();
        }

        public List<string> getAttributeNames()
        {
            // The names are copied into a new list, so it stays unchanged when attributes are
            // added or removed later.
            return getAttributesForRead().Keys.ToList();
        }

        public void SetAttributeValue<T>(string name, T value)
        {
            // A null value removes the attribute; anything else replaces all existing values with
            // that single value.
            this[name] = value == null ? null : new List<object> { value };
        }

        public void SetAttributeValues<T>(string name, IEnumerable<T> values)
        {
            // OfType drops null elements, and an empty sequence stores an empty list rather than
            // removing the attribute.
            this[name] = values == null ? null : values.OfType<object>().ToList();
        }

        public void AppendAttributeValue(string name, object value)
        {
            getAttributesForWrite().GetOrCreate(name, () => new List<object>()).Add(value);
        }

        public void removeAttribute(string name)
        {
            getAttributesForWrite().Remove(name);
        }

        public bool hasBehavior(string name)
        {
            return getBehaviorsForRead().ContainsKey(name);
        }

        public Behavior getBehavior(string name)
        {
            return getBehaviorsForRead().GetOrDefault(name);
        }

        public IEnumerable<string> getBehaviorNames()
        {
            // This is the live key collection, which changes along with the dictionary.
            return getBehaviorsForRead().Keys;
        }
        
        public void setBehavior(string name, Behavior behavior)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (behavior == null)
            {
                throw new ArgumentNullException("behavior");
            }
            // An existing behavior under the same name is replaced.
            getBehaviorsForWrite()[name] = behavior;
        }

        public void removeBehavior(string name)
        {
            getBehaviorsForWrite().Remove(name);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var other = obj as Resource;
            if (other == null)
            {
                return false;
            }
            string objId = other.GetId();
            string id = this.GetId();

            // A resource whose id is null equals only itself, through the reference check above.
            return id != null && objId == id;
        }

        public override int GetHashCode()
        {
            // A null id hashes to 0.
            return this.GetId()?.GetHashCode() ?? 0;
        }
        
        public abstract Dictionary<string, List<object>> getAttributesForRead();
        public abstract Dictionary<string, List<object>> getAttributesForWrite();

        protected internal abstract Dictionary<string, Behavior> getBehaviorsForRead();
        protected internal abstract Dictionary<string, Behavior> getBehaviorsForWrite();
    }
}
