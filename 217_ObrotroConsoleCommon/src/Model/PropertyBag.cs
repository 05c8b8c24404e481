using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// Holds property values by name for a model and raises PropertyChanged when one really
    /// changes. A value never set reads as the default of its type.
    /// </summary>
    public class PropertyBag : INotifyPropertyChanged
    {
        private readonly IDictionary<string, object> _values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Reads the value of the calling property.
        /// </summary>
        public T GetAuto<T>([CallerMemberName] string propertyName = null)
        {
            return Get<T>(propertyName);
        }

        /// <summary>
        /// Stores the value of the calling property. Returns true, after raising PropertyChanged,
        /// only when the value differs from the one held.
        /// </summary>
        public bool SetAuto<T>(T value, [CallerMemberName] string propertyName = null)
        {
            return Set(propertyName, value);
        }

        public bool Set<T>(Expression<Func<T>> property, T value)
        {
            return Set(ReflectionUtilities.GetPropertyName(property), value);
        }

        private T Get<T>(string propertyName)
        {
            object value;
            return _values.TryGetValue(propertyName, out value) ? (T)value : default(T);
        }

        private bool Set<T>(string propertyName, T value)
        {
            if (EqualityComparer<T>.Default.Equals(Get<T>(propertyName), value))
            {
                return false;
            }

            _values[propertyName] = value;
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }

            return true;
        }
    }
}
