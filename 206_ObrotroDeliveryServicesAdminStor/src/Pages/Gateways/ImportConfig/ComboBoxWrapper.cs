/*
 * Abstract base for items shown in a combo box: it pairs a wrapped value with a WrapperContains
 * marker and two messages that subclasses use to build DisplayValue. Two wrappers are equal only
 * when they have the same runtime type, equal wrapped values under the default comparer, and the
 * same marker; the hash combines the same two parts.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig
{
    public abstract class ComboBoxWrapper<T>
    {
        public T WrappedObject { get; set; }

        public WrapperContains WrapperContains { get; protected set; }


        protected readonly string PlaceholderMessage;

        protected readonly string NewItemMessage;

        protected ComboBoxWrapper(T objectToWrap, string placeholder, string newItem)
        {
            PlaceholderMessage = placeholder;
            NewItemMessage = newItem;
            WrappedObject = objectToWrap;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            else if (ReferenceEquals(this, obj))
            {
                return true;
            }
            else if (obj.GetType() == GetType())
            {
                return Equals((ComboBoxWrapper<T>)obj);
            }
            else
            {
                return false;
            }
        }

        protected bool Equals(ComboBoxWrapper<T> other)
        {
            return EqualityComparer<T>.Default.Equals(WrappedObject, other.WrappedObject) && WrapperContains == other.WrapperContains;
        }

        /// <summary>
        /// The hash is (value hash * 397) XOR the marker's integer value, since * binds tighter
        /// than ^; a null wrapped value hashes to 0 under the default comparer.
        /// </summary>
        public override int GetHashCode()
        {
            return EqualityComparer<T>.Default.GetHashCode(WrappedObject) * 397 ^ ((int)WrapperContains);
        }

        public abstract string DisplayValue { get; }
    }
}
