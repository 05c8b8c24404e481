using System;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{  
    /// <summary>
    /// Custom attribute for attaching a modified name to a property that will be output in a <see cref="IDictionary&lt;,&gt;"/>
    /// that we render instead.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class DictionaryAttributeAttribute : Attribute
    {
        /// <summary>
        /// An empty collection is left out by default. Setting IncludeIfEmpty keeps it as a name
        /// with an empty value.
        /// </summary>
        public DictionaryAttributeAttribute(string name)
        {
            Name = name;
            IncludeIfEmpty = false;
        }

        public string Name { get; private set; }

        public bool IncludeIfEmpty { get; set; }
    }
}
