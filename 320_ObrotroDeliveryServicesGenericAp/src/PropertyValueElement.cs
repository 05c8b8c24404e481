/*
 * A configuration element carrying a single required string under the "value" attribute.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.GenericApplications.Configuration
{
    public class PropertyValueElement : ConfigurationElement
    {
        private const string ValueAttributeName = @"value";

        /// <summary>
        /// Not a key; the getter returns null if the stored value is not a string.
        /// </summary>
        [ConfigurationProperty(ValueAttributeName, IsKey = false, IsRequired = true)]
        public string Value
        {
            get
            {
                return this[ValueAttributeName] as string;
            }
            set
            {
                this[ValueAttributeName] = value;
            }
        }
    }
}
