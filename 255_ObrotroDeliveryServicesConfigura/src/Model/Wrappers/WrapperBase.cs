/*
 * Shared base for the wrappers, built on the public instance properties of the object GetItem
 * returns. A property is a child when the subclass's IsChildItem accepts it and it carries
 * ConfigurationPropertyAttribute. It is a PS property when it carries the attribute but is not a
 * child. Reads, sets and clears reflect onto the wrapped object, turn strings into enum values,
 * and rethrow the setter's own exception instead of the reflection wrapper.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Reflection;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers;
using Obrotro.DeliveryServices.ConfigurationProvider.Exceptions;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Model.Wrappers
{
    public abstract class WrapperBase
    {
        protected WrapperBase(string name)
        {
            Name = name;
        }

        public string Name
        {
            get;
            private set;
        }

        protected virtual bool HasConfigurationPropertyAttribute(PropertyInfo propertyInfo)
        {
            ConfigurationPropertyAttribute[] configAttributes = ConfigurationHelper.GetConfigAttributes(propertyInfo);
            // Relies on GetConfigAttributes returning an empty typed array, not null, for a
            // property without the attribute.
            return (configAttributes.Length > 0);
        }

        public virtual List<IItemWrapper> GetChildren()
        {
            List<IItemWrapper> ret = new List<IItemWrapper>();
            PropertyInfo[] infos = GetObjectPropertyInfos();
            foreach (PropertyInfo pi in infos)
            {
                //we want to show child objects that are config elements or collections... 
                if (IsChildItem(pi) && HasConfigurationPropertyAttribute(pi))
                {
                    // The value is read from the wrapped object and wrapped according to its
                    // runtime type. The child is named after the property.
                    ret.Add(ItemWrapperFactory.Create(pi.GetValue(GetItem(), null), pi.Name));
                }
            }
            return ret;
        }
        public List<string> GetPSProperties()
        {
            List<string> ret = new List<string>();
            PropertyInfo[] infos = GetObjectPropertyInfos();
            foreach (PropertyInfo pi in infos)
            {
                if (IsPSProperty(pi))
                {
                    ret.Add(pi.Name);
                }
            }
            return ret;
        }
        public virtual void ClearItem()
        {
            throw new NotSupportedException("Clear not supported");
        }
        public virtual Property GetPSProperty(string propertyName)
        {
            // The name match ignores case, so "timeout" finds Timeout, and the returned Property
            // carries the declared spelling. The result is null when the property is missing, is a
            // child, or lacks the attribute.
            PropertyInfo pi = GetItemPropertyInfo(propertyName);
            if (IsPSProperty(pi))
            {
                return new Property() { Name = pi.Name, Value = pi.GetValue(GetItem(), null) };
            }
            return null;
        }

        public virtual void SetPSProperty(string propertyName, object propertyValue)
        {
            PropertyInfo pi = GetItemPropertyInfo(propertyName);
            try
            {
                if (IsPSProperty(pi))
                {
                    if (pi.PropertyType.IsEnum)
                    {
                        if (propertyValue is string)
                        {
                            try
                            {
                                // This two-argument Enum.Parse is case-sensitive. On failure the
                                // empty catch drops the error, and the raw string reaches the
                                // SetValue below, where the property type decides the outcome.
                                object newValue = Enum.Parse(pi.PropertyType, propertyValue as string);
                                pi.SetValue(GetItem(), newValue, null);
                                return;

                            }
                            catch
                            {

                            }
                        }

                    }
                    pi.SetValue(GetItem(), propertyValue, null);

                }
                else
                {
                    // Thrown from inside the try block, but it is not a TargetInvocationException,
                    // so it passes through the catch unchanged.
                    throw new InvalidPSPropertyException(propertyName);
                }
            }
            catch (TargetInvocationException tiex)
            {
                // Setter exceptions arrive wrapped in TargetInvocationException. Rethrowing the
                // inner one lets callers see, for example, a ConfigurationErrorsException raised
                // by a validator.
                if (tiex.InnerException != null)
                {
                    throw tiex.InnerException;
                }
                throw;
            }
        }
        public virtual void ClearPSProperty(string propertyName)
        {
            PropertyInfo pi = GetItemPropertyInfo(propertyName);
            // Only existence is checked here. SetPSProperty then enforces the PS property rules
            // and can still throw.
            if (pi != null)
            {
                Type type = pi.PropertyType;
                // This is the type's default value, not the ConfigurationProperty's declared
                // DefaultValue. An int becomes 0, a bool false, an enum its zero value, and a
                // string or other reference type null.
                var factoryDefaultValue = GetDefault(type);
                SetPSProperty(propertyName, factoryDefaultValue);

                return;

            }
            throw new InvalidPSPropertyException(propertyName);
        }
        private static object GetDefault(Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            return null;
        }
        protected virtual bool IsPSProperty(PropertyInfo propertyInfo)
        {
            if (propertyInfo == null)
            {
                return false;
            }
            if (!IsChildItem(propertyInfo) && HasConfigurationPropertyAttribute(propertyInfo))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The object every reflective read and write in this class targets.
        /// </summary>
        public abstract object GetItem();
        protected abstract bool IsChildItem(System.Reflection.PropertyInfo propertyInfo);
        protected virtual PropertyInfo[] GetObjectPropertyInfos()
        {


            Type type = GetItem().GetType();
            // Only public instance properties are considered, so non-public properties are never
            // children or PS properties.
            return type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
        }

        protected virtual PropertyInfo GetItemPropertyInfo(string propertyName)
        {
            Type type = GetItem().GetType();
            return type.GetProperty(propertyName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
        }
    }
}
