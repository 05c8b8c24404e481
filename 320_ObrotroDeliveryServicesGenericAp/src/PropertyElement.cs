using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.GenericApplications.Configuration
{
    /// <summary>
    /// the concept is property key, can have multiple values, this class us to hold the key and its multiple values
    /// </summary>
    public class PropertyElement : ConfigurationElement
    {
        private const string KeyAttributeName = "key";
        /// <summary>
        /// The empty name makes the values the default collection, written straight inside
        /// &lt;property&gt; with no wrapper element.
        /// </summary>
        private const string ValuesElementName = "";

        /// <summary>
        /// The property's key, must be unique
        /// </summary>
        [PathNameProperty]
        [ConfigurationProperty(KeyAttributeName, IsKey = true, IsRequired = true, DefaultValue = "_")]
        public string Key
        {
            // The key must be unique within one properties collection, because
            // PropertyElementCollection.ToDictionary adds each key once.
            get { return this[KeyAttributeName] as string; }
            set { this[KeyAttributeName] = value; }
        }

        /// <summary>
        /// Has a collection of string values
        /// </summary>
        [ConfigurationProperty(ValuesElementName, IsDefaultCollection = true)]
        public PropertyValueElementCollection Values
        {
            get { return this[ValuesElementName] as PropertyValueElementCollection; }
            set { this[ValuesElementName] = value; }
        }
    }
}
