using System;
using System.ComponentModel;
using System.Reflection;

namespace Obrotro.DeliveryServices.Admin.Presentation.Attributes
{
    /// <summary>
    /// A display name read from a resources class (its static string property of the given name).
    /// DisplayOrder places the property among the others; -1 leaves it after the ordered ones.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Event)]
    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        private readonly Type resourceType;
        private readonly string resourceKey;

        public LocalizedDisplayNameAttribute(Type resourceType, string resourceKey)
        {
            this.resourceType = resourceType;
            this.resourceKey = resourceKey;
            DisplayOrder = -1;
        }

        public int DisplayOrder { get; set; }

        public override string DisplayName
        {
            get
            {
                PropertyInfo property = resourceType.GetProperty(resourceKey, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                return property == null ? resourceKey : (string)property.GetValue(null, null);
            }
        }
    }
}
