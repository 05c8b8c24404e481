using System;
using System.ComponentModel;
using System.Reflection;

namespace Obrotro.DeliveryServices.Admin.Presentation.Attributes
{
    /// <summary>
    /// A description read from a resources class (its static string property of the given name).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Event)]
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private readonly Type resourceType;
        private readonly string resourceKey;

        public LocalizedDescriptionAttribute(Type resourceType, string resourceKey)
        {
            this.resourceType = resourceType;
            this.resourceKey = resourceKey;
        }

        public override string Description
        {
            get
            {
                PropertyInfo property = resourceType.GetProperty(resourceKey, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                return property == null ? resourceKey : (string)property.GetValue(null, null);
            }
        }
    }
}
