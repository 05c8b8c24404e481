using System;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    /// <summary>
    /// Custom attribute for indicating that a property will be ignored when resolved to a dictionary.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class DictionaryIgnorePropertyAttribute : Attribute
    {
        /// <summary>
        /// GetDictionary skips any property that carries this attribute.
        /// </summary>
        public DictionaryIgnorePropertyAttribute()
        {
        }
    }
}
