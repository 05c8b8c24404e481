/*
 * Presents a ConfigurationElementCollection as a navigable item whose children are the
 * collection's elements. If the collection type carries OrderedCollectionAttribute, children are
 * named by zero-based position; otherwise they are named by key. The collection's own add, remove,
 * get, clear and key methods are protected, so they are found by reflection and called through
 * InvokeMethod, which unwraps reflection exceptions. IsOrdered is fixed at construction and
 * chooses the index or key path for every lookup, add, set and remove. Each child is wrapped by
 * ItemWrapperFactory according to its runtime type.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Reflection;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers;
using Obrotro.DeliveryServices.ConfigurationProvider.Exceptions;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Model.Wrappers
{
    public class ConfigurationElementCollectionWrapper : WrapperBase, IItemWrapper
    {
        public ConfigurationElementCollectionWrapper(ConfigurationElementCollection configurationElementCollection, string name)
            : base(name)
        {
            ConfigurationElementCollection = configurationElementCollection;
            // This value is computed once. Every later lookup, add and remove branches on it.
            IsOrdered = ConfigurationHelper.IsOrderedCollection(configurationElementCollection);
        }

        public bool IsOrdered { get; private set; }
        public ConfigurationElementCollection ConfigurationElementCollection { get; private set; }
        #region IItemWrapper Members

        public bool IsItemContainer
        {
            get { return true; }
        }

        public override object GetItem()
        {
            return ConfigurationElementCollection;
        }

        /// <summary>
        /// BaseClear is called reflectively after the read-only check. NotSupportedException
        /// follows if no parameterless BaseClear can be found on the collection type.
        /// </summary>
        public override void ClearItem()
        {
            CheckCollectionCanBeModified();
            MethodInfo mi = GetClearMethod();
            if (mi != null)
            {

                InvokeMethod(mi);
                return;
            }
            throw new NotSupportedException("Remove not supported.");
        }

        /// <summary>
        /// Counts only the collection's elements, not the property children that key-based
        /// GetChildren also returns.
        /// </summary>
        public bool HasChildItems()
        {
            return ConfigurationElementCollection.Count > 0;
        }

        /// <summary>
        /// Properties typed as a ConfigurationElement subclass, which includes nested collections,
        /// become children. Other attributed properties become PS properties through WrapperBase.
        /// </summary>
        protected override bool IsChildItem(System.Reflection.PropertyInfo propertyInfo)
        {
            if (propertyInfo.PropertyType.IsSubclassOf(typeof(ConfigurationElement)))
            {
                //child object.
                return true;
            }
            return false;
        }
        /// <summary>
        /// In ordered mode the name must be an integer index string, and int.Parse throws
        /// FormatException otherwise. In keyed mode the name is passed as the key.
        /// </summary>
        public void Remove(string name)
        {
            CheckCollectionCanBeModified();
            if (IsOrdered)
            {

                RemoveByIndex(name);
                return;
            }

            RemoveElementByKey(name);
        }
        /// <summary>
        /// In ordered mode the name is the insertion index; in keyed mode it becomes the new
        /// element's key. A null value makes the collection create a fresh element through
        /// CreateNewElement.
        /// </summary>
        public void AddNewItem(string name, object value)
        {
            CheckCollectionCanBeModified();
            if (IsOrdered)
            {
                AddNewIndexedItem(name, value);
                return;
            }
            AddNewKeyedItem(name, value);
        }

        /// <summary>
        /// Keyed mode returns the attributed property children plus the elements. Ordered mode
        /// returns the elements only.
        /// </summary>
        public override List<IItemWrapper> GetChildren()
        {
            if (!IsOrdered)
            {
                return GetChildrenByKey();
            }
            return GetChildrenByIndex();
        }

        public IItemWrapper GetChildObject(string name)
        {
            if (!IsOrdered)
            {
                return GetChildObjectByKey(name);
            }
            return GetChildObjectByIndex(name);
        }



        #endregion
        #region IItemWrapper Members


        /// <summary>
        /// Gives replace semantics: a non-element value is rejected before anything changes, and an
        /// existing item under the name is removed first. For example, with three elements,
        /// SetItem("2", e) removes index 2 and inserts e at index 2, so its position is kept.
        /// SetItem("3", e) finds nothing at index 3 and appends e.
        /// </summary>
        public void SetItem(string name, object value)
        {
            ConfigurationElement configurationElement = value as ConfigurationElement;
            if (configurationElement == null)
            {
                throw new ApplicationException("Type must be ConfigurationElement or subclass.");
            }

            if (ItemExists(name))
            {
                Remove(name);
            }
            if (IsOrdered)
            {
                AddNewIndexedItem(name, value);
                return;
            }
            AddNewKeyedItem(name, value);
        }

        #endregion

        #region ConfigurationElement Collection methods
        private IItemWrapper GetChildObjectByIndex(string name)
        {
            // A name that is not numeric, such as a key-style name sent to an ordered collection,
            // throws FormatException.
            int childIndex = int.Parse(name);
            return GetItemAtIndex(childIndex);
        }
        private void AddNewIndexedItem(string name, object value)
        {
            int childIndex = int.Parse(name);
            ConfigurationElement element = GetOrCreateChildElement(value);
            AddElement(element, childIndex);
        }

        private void RemoveByIndex(string name)
        {
            MethodInfo mi = GetRemoveAtMethod();
            if (mi != null)
            {
                int childIndex = int.Parse(name);
                InvokeMethod(mi, childIndex);
                return;
            }
            throw new NotSupportedException("Collection does not support indexed remove");
        }

        private List<IItemWrapper> GetChildrenByIndex()
        {
            List<IItemWrapper> ret = new List<IItemWrapper>();
            // Names are positions as strings ("0", "1", ...), which is the same form
            // GetChildObjectByIndex and RemoveByIndex parse back.
            int i = 0;
            foreach (ConfigurationElement element in ConfigurationElementCollection)
            {

                ret.Add(ItemWrapperFactory.Create(element, i.ToString()));
                i++;
            }
            return ret;
        }

        private IItemWrapper GetChildObjectByKey(string name)
        {
            // The attribute-marked key property is preferred. The collection's GetElementKey is
            // used only when the element type has no such property.
            PropertyInfo pi = ConfigurationHelper.GetKeyProperty(ConfigurationElementCollection);
            if (pi != null)
            {
                return GetItemByKeyProperty(pi, name);
            }
            return GetItemUsingCollection(name);
        }

        private List<IItemWrapper> GetChildrenByKey()
        {
            // The list starts with the property children found by WrapperBase, so keyed
            // collections show both their own properties and their elements.
            List<IItemWrapper> ret = base.GetChildren();
            // When neither a key property nor GetElementKey exists, the throw happens only on the
            // first element. An empty collection therefore returns without error.
            PropertyInfo pi = ConfigurationHelper.GetKeyProperty(ConfigurationElementCollection);
            MethodInfo mi = GetGetElementKeyMethod();
            foreach (ConfigurationElement element in ConfigurationElementCollection)
            {
                string name;
                if (pi != null)
                {
                    name = pi.GetValue(element, null) as string;
                }
                else if (mi != null)
                {
                    // The as-cast gives null when GetElementKey returns a key object that is not a
                    // string, and the child is then named null.
                    name = InvokeMethod(mi, element) as string;
                }
                else
                {
                    throw new NotSupportedException("Collection must have a key.");
                }
                ret.Add(ItemWrapperFactory.Create(element, name));
            }
            return ret;
        }

        private void AddNewKeyedItem(string name, object value)
        {
            // The lookup compares keys case-insensitively, so adding "Foo" when "foo" already
            // exists throws here.
            IItemWrapper exists = GetChildObjectByKey(name);
            if (exists != null)
            {
                throw new ConfigurationErrorsException("An element already exists with that key");
            }
            ConfigurationElement element = GetOrCreateChildElement(value);
            // The key is written only through a string key property. Without one the element is
            // added with whatever key it already has.
            SetElementKeyValue(name, element);
            AddElement(element);
        }

        private void RemoveElementByKey(string name)
        {
            ConfigurationHelper.GetKeyProperty(ConfigurationElementCollection);
            MethodInfo mi = GetRemoveMethod();
            if (mi != null)
            {
                // The name string itself is passed to BaseRemove as the key object.
                InvokeMethod(mi, name);
                return;
            }
            throw new NotSupportedException("Remove not supported.");

        }

        protected void CheckCollectionCanBeModified()
        {
            if (ConfigurationElementCollection.IsReadOnly())
            {
                throw new NotSupportedException("Collection is read only.");
            }
        }

        /// <summary>
        /// A null value is replaced by a new element from the collection. Any non-element value
        /// throws ApplicationException.
        /// </summary>
        protected ConfigurationElement GetOrCreateChildElement(object value)
        {
            if (value == null)
            {
                value = CreateCollectionElement();
            }
            ConfigurationElement element = value as ConfigurationElement;
            if (element == null)
            {
                throw new ApplicationException("Type must be ConfigurationElement or subclass.");
            }
            return element;
        }
        protected object CreateCollectionElement()
        {
            var mi = GetCreateNewElementMethodInfo();
            if (mi != null)
            {
                return InvokeMethod(mi);
            }
            throw new NotSupportedException("CreateNewElement supported.");
        }
        /// <summary>
        /// Writes the name into the element's string key property if one exists, and does nothing
        /// otherwise. GetKeyProperty throws NotSupportedException when the key property is not a
        /// string.
        /// </summary>
        protected static void SetElementKey(ConfigurationElement element, string name)
        {
            PropertyInfo pi = ConfigurationHelper.GetKeyProperty(element);
            if (pi != null)
            {
                pi.SetValue(element, name, null);
            }
        }

        /// <summary>
        /// Behaves the same as SetElementKey, and is the version the keyed add path uses.
        /// </summary>
        protected static void SetElementKeyValue(string name, ConfigurationElement element)
        {
            PropertyInfo pi = ConfigurationHelper.GetKeyProperty(element);
            if (pi != null)
            {
                pi.SetValue(element, name, null);
            }
        }

        /// <summary>
        /// In ordered mode the name must parse as an integer. An out-of-range index counts as not
        /// existing rather than throwing.
        /// </summary>
        protected bool ItemExists(string name)
        {
            IItemWrapper exists = GetChildObject(name);
            return exists != null;
        }
        protected void AddElement(ConfigurationElement element)
        {
            MethodInfo mi = GetAddMethod();
            if (mi != null)
            {
                InvokeMethod(mi, element);
                return;
            }
            throw new NotSupportedException("Add not supported.");
        }
        protected void AddElement(ConfigurationElement element, int index)
        {
            MethodInfo mi = GetAddAtMethod();
            if (mi != null)
            {
                // An index equal to Count is accepted and appends. With three elements, 0 to 3 are
                // allowed, while -1 or 4 throw ConfigurationErrorsException.
                if (index < 0 || ConfigurationElementCollection.Count < index)
                {
                    throw new ConfigurationErrorsException(string.Format("Index {0} is out of range", index));
                }
                InvokeMethod(mi, index, element);
                return;
            }
            throw new NotSupportedException("Add at specific index not supported.");
        }

        protected IItemWrapper GetItemAtIndex(int index)
        {
            MethodInfo mi = GetGetAtMethod();
            if (mi != null)
            {
                // Reading needs index < Count. Out-of-range indexes return null, unlike adding,
                // which throws.
                if (index < 0 || ConfigurationElementCollection.Count <= index)
                {
                    return null;
                }
                object element = InvokeMethod(mi, index);
                return ItemWrapperFactory.Create(element, index.ToString());
            }
            throw new NotSupportedException("Collection does not support indexed access");
        }
        /// <summary>
        /// A linear, case-insensitive scan that skips elements whose key is null. The wrapper is
        /// named with the element's own spelling, so asking for "FOO" can return a child named
        /// "foo".
        /// </summary>
        protected IItemWrapper GetItemByKeyProperty(PropertyInfo keyPropertyInfo, string name)
        {
            foreach (ConfigurationElement cleanup in ConfigurationElementCollection)
            {
                string elementKey = keyPropertyInfo.GetValue(cleanup, null) as string;
                if (elementKey != null && elementKey.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return ItemWrapperFactory.Create(cleanup, elementKey);
                }
            }
            return null;
        }

        /// <summary>
        /// Matches the same way through GetElementKey, but skips empty keys as well. Returns null
        /// when the collection has no GetElementKey method.
        /// </summary>
        protected IItemWrapper GetItemUsingCollection(string name)
        {

            MethodInfo mi = GetGetElementKeyMethod();
            if (mi != null)
            {
                foreach (ConfigurationElement element in ConfigurationElementCollection)
                {
                    string elementKey = InvokeMethod(mi, element) as string;
                    if (!string.IsNullOrEmpty(elementKey) && elementKey.Equals(name, StringComparison.OrdinalIgnoreCase))
                    {
                        return ItemWrapperFactory.Create(element, elementKey);
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Helper method to take exceptions thrown via reflection and handle them better.
        /// The throw of exception from here ruins the stack trace.
        /// </summary>
        /// <param name="method"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        protected object InvokeMethod(MethodInfo method, params object[] args)
        {
            try
            {
                //invoke.
                return method.Invoke(ConfigurationElementCollection, args);
            }
            catch (TargetInvocationException targetException)
            {
                // Walks down nested TargetInvocationExceptions. For example,
                // TIE(TIE(ConfigurationErrorsException)) ends with the
                // ConfigurationErrorsException being thrown, while an innermost TIE with no inner
                // exception is rethrown itself.
                Exception exception = targetException;
                while (exception.InnerException != null && exception.InnerException is TargetInvocationException)
                {
                    exception = exception.InnerException;
                }
                if (exception is TargetInvocationException)
                {
                    if (exception.InnerException != null)
                    {
                        throw exception.InnerException;
                    }
                }
                throw exception;
            }
        }



        /// <summary>
        /// Each lookup below matches a protected instance method by exact name and parameter types
        /// and returns null if none matches. Callers turn that null into NotSupportedException.
        /// </summary>
        protected MethodInfo GetGetAtMethod()
        {

          
            BindingFlags bindingFlags = GetNonPublicBindingFlags();
            Type type = ConfigurationElementCollection.GetType();
            return type.GetMethod("BaseGet", bindingFlags, null, new Type[] { typeof(int) }, new ParameterModifier[0]);
        }

        /// <summary>
        /// Method used to add an element at a specific index.
        /// </summary>
        /// <returns></returns>
        protected MethodInfo GetAddAtMethod()
        {
            BindingFlags bindingFlags = GetNonPublicBindingFlags();
            Type type = ConfigurationElementCollection.GetType();
            // The (int, ConfigurationElement) overload of BaseAdd inserts at a position, unlike
            // the single-argument overload used for keyed adds.
            return type.GetMethod("BaseAdd", bindingFlags, null, new Type[] { typeof(int), typeof(ConfigurationElement) }, new ParameterModifier[0]);
        }
        protected MethodInfo GetRemoveAtMethod()
        {

            BindingFlags bindingFlags = GetNonPublicBindingFlags();
            Type type = ConfigurationElementCollection.GetType();
            return type.GetMethod("BaseRemoveAt", bindingFlags, null, new Type[] { typeof(int) }, new ParameterModifier[0]);
        }
        protected MethodInfo GetGetElementKeyMethod()
        {
            BindingFlags bindingFlags = GetNonPublicBindingFlags();
            Type type = ConfigurationElementCollection.GetType();
            return type.GetMethod("GetElementKey", bindingFlags, null, new Type[] { typeof(ConfigurationElement) }, new ParameterModifier[0]);
        }
        protected MethodInfo GetAddMethod()
        {
            BindingFlags bindingFlags = GetNonPublicBindingFlags();
            Type type = ConfigurationElementCollection.GetType();
            return type.GetMethod("BaseAdd", bindingFlags, null, new Type[] { typeof(ConfigurationElement) }, new ParameterModifier[0]);
        }

        protected MethodInfo GetRemoveMethod()
        {
            BindingFlags bindingFlags = GetNonPublicBindingFlags();
            Type type = ConfigurationElementCollection.GetType();
            // The BaseRemove(object) overload removes an element by its key.
            return type.GetMethod("BaseRemove", bindingFlags, null, new Type[] { typeof(object) }, new ParameterModifier[0]);
        }
        protected MethodInfo GetClearMethod()
        {
            BindingFlags bindingFlags = GetNonPublicBindingFlags();
            Type type = ConfigurationElementCollection.GetType();
            return type.GetMethod("BaseClear", bindingFlags, null, new Type[] { }, new ParameterModifier[0]);
        }

        protected MethodInfo GetCreateNewElementMethodInfo()
        {
            BindingFlags bindingFlags = GetNonPublicBindingFlags();
            Type type = ConfigurationElementCollection.GetType();
            return type.GetMethod("CreateNewElement", bindingFlags, null, new Type[] {  }, new ParameterModifier[0]);
        }

        /// <summary>
        /// Instance plus NonPublic makes protected instance methods visible, including those
        /// inherited from ConfigurationElementCollection.
        /// </summary>
        protected static BindingFlags GetNonPublicBindingFlags()
        {
            return
                BindingFlags.Instance |
                BindingFlags.NonPublic |
                BindingFlags.FlattenHierarchy;
        }
        #endregion
    }
}
